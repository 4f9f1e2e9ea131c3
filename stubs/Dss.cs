// Stand-in for the DSS runtime (W3C.Soap, Microsoft.Dss.*), the host program of a service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Ccr.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using W3C.Soap;

namespace W3C.Soap
{
    public class Fault
    {
    }
}

namespace Microsoft.Dss.Core.Attributes
{
    public enum PartnerCreationPolicy
    {
        CreateAlways
    }

    public enum ServiceHandlerBehavior
    {
        Exclusive
    }

    public class ContractAttribute : Attribute
    {
        public readonly string Identifier;

        public ContractAttribute(string identifier)
        {
            Identifier = identifier;
        }
    }

    public class DataContractAttribute : Attribute
    {
    }

    public class ServicePortAttribute : Attribute
    {
        public readonly string Path;
        public bool AllowMultipleInstances;

        public ServicePortAttribute(string path)
        {
            Path = path;
        }
    }

    public class PartnerAttribute : Attribute
    {
        public string Contract;
        public PartnerCreationPolicy CreationPolicy;

        /// <summary>
        /// The name argument is dropped in this stub, while the DSS attribute keeps it as the
        /// partner's name.
        /// </summary>
        public PartnerAttribute(string name)
        {
        }
    }

    public class ServiceHandlerAttribute : Attribute
    {
        public ServiceHandlerAttribute(ServiceHandlerBehavior behavior)
        {
        }
    }
}

namespace Microsoft.Dss.ServiceModel.Dssp
{
    public class DsspOperation<TBody, TResponse> where TResponse : new()
    {
        public TBody Body;
        public TResponse ResponsePort = new TResponse();
    }

    public class DsspResponsePort<T> : PortSet<T, Fault>
    {
    }

    public class Get<TBody, TResponse> : DsspOperation<TBody, TResponse> where TResponse : new()
    {
    }

    public class GetRequestType
    {
    }

    public class LookupRequestType
    {
    }

    public class LookupResponse
    {
    }

    public class DsspDefaultLookup : DsspOperation<LookupRequestType, PortSet<LookupResponse, Fault>>
    {
    }

    public class DropRequestType
    {
    }

    public class DefaultDropResponseType
    {
    }

    public class DsspDefaultDrop : DsspOperation<DropRequestType, PortSet<DefaultDropResponseType, Fault>>
    {
    }

    public class PartnerType
    {
    }

    public class ServiceInfoType
    {
        public readonly string Contract;
        public List<PartnerType> PartnerList;

        /// <summary>
        /// The service argument is dropped in this stub, while the DSS type keeps it as the
        /// service's address.
        /// </summary>
        public ServiceInfoType(string contract, string service)
        {
            Contract = contract;
        }
    }
}

namespace Microsoft.Dss.Services.ContractModel
{
    public class ServiceSummary
    {
        public string Contract;
    }
}

namespace Microsoft.Dss.ServiceModel.DsspServiceBase
{
    public class DsspServiceCreationPort
    {
    }

    public class DsspServiceBase
    {
        /// <summary>
        /// The main port of each running service, by its path.
        /// </summary>
        public static readonly Dictionary<string, object> Directory = new Dictionary<string, object>();

        private string _path;

        public DsspServiceBase(DsspServiceCreationPort creationPort)
        {
        }

        /// <summary>
        /// Publishes the [ServicePort] field by its path and activates on it each [ServiceHandler]
        /// method for its message type.
        /// </summary>
        protected internal virtual void Start()
        {
            FieldInfo field = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(f => f.IsDefined(typeof(ServicePortAttribute)));
            object mainPort = field.GetValue(this);
            _path = field.GetCustomAttribute<ServicePortAttribute>().Path;
            Directory[_path] = mainPort;
            foreach (MethodInfo handler in GetType().GetMethods().Where(m => m.IsDefined(typeof(ServiceHandlerAttribute))))
            {
                Type portType = typeof(Port<>).MakeGenericType(handler.GetParameters()[0].ParameterType);
                foreach (FieldInfo port in mainPort.GetType().GetFields().Where(f => f.FieldType == portType))
                {
                    ((IPort)port.GetValue(mainPort)).Receive(message =>
                    {
                        // The handler's iterator is run to its end at once and each yielded task
                        // is dropped unrun, whereas the DSS runtime runs each yielded task and
                        // resumes the handler only after it finishes.
                        IEnumerator<ITask> steps = (IEnumerator<ITask>)handler.Invoke(this, new object[] { message });
                        while (steps.MoveNext())
                        {
                        }
                    });
                }
            }
        }

        protected void Activate(params ITask[] tasks)
        {
            foreach (ITask task in tasks)
            {
                // Each task runs at once on the caller's thread in this stub, whereas DSS queues
                // it for the service's dispatcher.
                task.Execute();
            }
        }

        [ServiceHandler(ServiceHandlerBehavior.Exclusive)]
        public virtual IEnumerator<ITask> DefaultLookupHandler(DsspDefaultLookup lookup)
        {
            lookup.ResponsePort.Post(new LookupResponse());
            yield break;
        }

        /// <summary>
        /// Answers the drop; from then on the service is not found by its path.
        /// </summary>
        [ServiceHandler(ServiceHandlerBehavior.Exclusive)]
        public virtual IEnumerator<ITask> DefaultDropHandler(DsspDefaultDrop drop)
        {
            Directory.Remove(_path);
            drop.ResponsePort.Post(new DefaultDropResponseType());
            yield break;
        }
    }
}

namespace Microsoft.Dss.Services.Constructor
{
    public class CreateResponse
    {
    }

    public class Create : DsspOperation<ServiceInfoType, DsspResponsePort<CreateResponse>>
    {
        public Create(ServiceInfoType body, DsspResponsePort<CreateResponse> responsePort)
        {
            Body = body;
            ResponsePort = responsePort;
        }
    }

    /// <summary>
    /// The constructor service's port: creates and starts the loaded service whose [Contract] a
    /// Create asks for, or answers a Fault when no loaded service has it.
    /// </summary>
    public class ConstructorPort : Port<Create>
    {
        public ConstructorPort()
        {
            Attach(true, CreateService);
        }

        private static void CreateService(Create create)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttribute<ContractAttribute>()?.Identifier == create.Body.Contract);
            if (type == null)
            {
                create.ResponsePort.Post(new Fault());
                return;
            }
            DsspServiceBase service = (DsspServiceBase)Activator.CreateInstance(type, new DsspServiceCreationPort());
            service.Start();
            create.ResponsePort.Post(new CreateResponse());
        }
    }
}
