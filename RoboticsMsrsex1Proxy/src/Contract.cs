/*
 * Defines the client-side contract for a DSS service identified by one URI. It loads a
 * gzip-compressed XML service model embedded in the assembly, and asks a constructor service to
 * create the service. It also declares the service state type and the operation port set. Each
 * operation helper builds a message, posts it to the port set, and returns that message's response
 * port, so callers receive the result asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Microsoft.Ccr.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.Services.Constructor;
using W3C.Soap;
using Microsoft.Dss.Services.ContractModel;
using System.CodeDom.Compiler;
using System.IO.Compression;
using System.Reflection;

namespace Robotics.Msrsex1.Proxy
{

    [XmlType(IncludeInSchema = false)]
    public sealed class Contract
    {
        /// <summary>
        /// This URI is both the XML namespace of the state type and the contract passed to the
        /// constructor when creating the service.
        /// </summary>
        public const string Identifier = "http://schemas.tempuri.org/2007/04/msrsex1.html";

        /// <summary>
        /// Returns null instead of throwing if the resource is missing or fails to decompress or
        /// deserialize; the error message is written to the console.
        /// </summary>
        public static List<ServiceSummary> ServiceModel()
        {
            List<ServiceSummary> summaries = null;
            Stream stream = null;

            try
            {
                string embeddedResourceName = "Robotics.Msrsex1.Resources.DssModel.dss";
                // If the resource is absent, this returns null and the GZipStream constructor
                // throws, which the catch block reports.
                stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResourceName);
                // leaveOpen is true, so closing zipStream leaves the resource stream open; the
                // finally block closes it on both success and failure.
                GZipStream zipStream = new GZipStream(stream, CompressionMode.Decompress, true);
                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(List<ServiceSummary>));
                summaries = (List<ServiceSummary>)serializer.Deserialize(zipStream);
                zipStream.Close();

            }
            catch (Exception e)
            {
                Console.WriteLine("Error retrieving Dss Service Model: {0}", e.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            return summaries;
        } 

        /// <summary>
        /// Returns before the service exists; the caller must wait on the returned port for a
        /// CreateResponse or a Fault.
        /// </summary>
        public static DsspResponsePort<CreateResponse> CreateService(ConstructorPort constructorServicePort, params PartnerType[] partners)
        {
            DsspResponsePort<CreateResponse> responsePort =
                new DsspResponsePort<CreateResponse>();

            ServiceInfoType serviceInfo = new ServiceInfoType(Identifier, null);
            // A null partner array leaves PartnerList unset rather than empty.
            if (partners != null)
            {
                serviceInfo.PartnerList = new List<PartnerType>(partners);
            }
            
            Microsoft.Dss.Services.Constructor.Create create = new Microsoft.Dss.Services.Constructor.Create(serviceInfo, responsePort);
            constructorServicePort.Post(create);
            return responsePort;
        }

        public static DsspResponsePort<CreateResponse> CreateService(ConstructorPort constructorServicePort)
        {
            // The null binds as the params array itself, so no partner list is attached.
            return CreateService(constructorServicePort, null);
        }
    }

    /// <summary>
    /// Serialized as element Msrsex1State in the contract namespace; it declares no data members.
    /// </summary>
    [DataContract()]
    [XmlRoot("Msrsex1State", Namespace = Contract.Identifier)]	
    public class Msrsex1State: ICloneable
    {
         public void CopyTo(Msrsex1State target)
		 {
		 }

         public virtual object Clone()
         {
            return this; 
         }
    }

	/// <summary>
	/// Only Lookup, Drop and Get messages can be posted to this port set; any other operation type
	/// is not accepted.
	/// </summary>
	[XmlTypeAttribute(IncludeInSchema=false)]
    public class Msrsex1Operations : PortSet<
        DsspDefaultLookup, 
        DsspDefaultDrop, 
        Get>
    {
        public virtual PortSet<LookupResponse, Fault> DsspDefaultLookup(LookupRequestType body)
        {
            DsspDefaultLookup op = new DsspDefaultLookup();
            // A null body is replaced with a default request, so the handler always receives a
            // body. The parameterless overloads below do the same.
            op.Body = body == null ? new LookupRequestType() : body;
            this.Post(op);
            return op.ResponsePort;
        }
        public virtual PortSet<LookupResponse, Fault> DsspDefaultLookup()
        {
            DsspDefaultLookup op = new DsspDefaultLookup();
            op.Body = new LookupRequestType();
            this.Post(op);
            return op.ResponsePort;
        }
        public virtual PortSet<DefaultDropResponseType, Fault> DsspDefaultDrop(DropRequestType body)
        {
            DsspDefaultDrop op = new DsspDefaultDrop();
            op.Body = body == null ? new DropRequestType() : body;
            this.Post(op);
            return op.ResponsePort;
        }
        public virtual PortSet<DefaultDropResponseType, Fault> DsspDefaultDrop()
        {
            DsspDefaultDrop op = new DsspDefaultDrop();
            op.Body = new DropRequestType();
            this.Post(op);
            return op.ResponsePort;
        }
        /// <summary>
        /// Get replies on its response port with the current Msrsex1State or a Fault.
        /// </summary>
        public virtual PortSet<Msrsex1State, Fault> Get(GetRequestType body)
        {
            Get op = new Get();
            op.Body = body == null ? new GetRequestType() : body;
            this.Post(op);
            return op.ResponsePort;
        }
        public virtual PortSet<Msrsex1State, Fault> Get()
        {
            Get op = new Get();
            op.Body = new GetRequestType();
            this.Post(op);
            return op.ResponsePort;
        }
    }

    /// <summary>
    /// Get Operation signature
    /// </summary>
    public class Get : Get<GetRequestType, PortSet<Msrsex1State, Fault>>
    {
    }
}
