// The start: does the DSS runtime's part with the stand-ins of stubs/, then drives the gamepad.
using System;
using System.Linq;
using System.Reflection;

using Microsoft.Ccr.Core;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Dss.Services.Constructor;
using Microsoft.Dss.Services.ContractModel;
using Microsoft.Robotics.Services.Sample.XInputGamepad.Proxy;
using Phidgets.Robotics.Services.PhidgetInterfaceKitBoards.Proxy;
using Robotics.Msrsex1.Proxy;
using W3C.Soap;

using Service = Robotics.Msrsex1;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            // Prints the contract of each service summary that Contract.ServiceModel returns, one
            // line apiece.
            foreach (ServiceSummary summary in Contract.ServiceModel())
            {
                Console.WriteLine("model: " + summary.Contract);
            }
            // Loads the service's assembly by name before the create request is made;
            // Assembly.Load throws if no assembly of that name can be found.
            Assembly.Load("RoboticsMsrsex1");
            Print("create", Contract.CreateService(new ConstructorPort()));

            Msrsex1Operations proxy = new Msrsex1Operations();
            // Operations on P0 and P1 are posted unchanged to the service's port, while Get on P2
            // needs HandOnGet to swap types.
            Join(proxy.P0, op => op.ResponsePort.P1, (port, op) => port.Post(op));
            Join(proxy.P1, op => op.ResponsePort.P1, (port, op) => port.Post(op));
            Join(proxy.P2, op => op.ResponsePort.P1, HandOnGet);

            string line;
            // ReadLine gives null at the end of input, which ends the loop and the program.
            while ((line = Console.ReadLine()) != null)
            {
                switch (line.Trim())
                {
                    case "get":
                        Print("get", proxy.Get());
                        break;
                    case "lookup":
                        Print("lookup", proxy.DsspDefaultLookup());
                        break;
                    case "drop":
                        Print("drop", proxy.DsspDefaultDrop());
                        break;
                    default:
                        // Any other line is read as D-pad words, matched exactly and
                        // case-sensitively. For example, "up left" sets Up and Left and clears the
                        // rest, while an empty or unknown line clears all four.
                        string[] words = line.Split(' ');
                        XInputGamepadOperations.SetDPad(new DPad
                        {
                            Up = words.Contains("up"),
                            Down = words.Contains("down"),
                            Left = words.Contains("left"),
                            Right = words.Contains("right")
                        });
                        // Shows the first four of the board's eight output channels as True or
                        // False, after the D-pad change has reached every gamepad subscriber.
                        Console.WriteLine("outputs 0-3: " + string.Join(" ", PhidgetInterfaceKitBoardsOperations.Outputs.Take(4)));
                        break;
                }
            }
        }

        /// <summary>
        /// The runtime's transport: hands each operation on the proxy port to the service found by
        /// its path, or answers a Fault when none is found.
        /// </summary>
        private static void Join<T>(Port<T> proxyPort, Func<T, Port<Fault>> faults, Action<Service.Msrsex1Operations, T> handOn)
        {
            // The receiver is persistent and attached at once by Execute, so every later post on
            // the proxy port is handled.
            Arbiter.Receive<T>(true, proxyPort, op =>
            {
                object port;
                // The service is looked up again for each operation, so each answer reflects the
                // directory at that moment.
                if (DsspServiceBase.Directory.TryGetValue("/msrsex1", out port))
                {
                    handOn((Service.Msrsex1Operations)port, op);
                }
                else
                {
                    faults(op).Post(new Fault());
                }
            }).Execute();
        }

        /// <summary>
        /// Hands a proxy Get to the service as its own Get, and answers its state as the proxy's.
        /// </summary>
        private static void HandOnGet(Service.Msrsex1Operations port, Get get)
        {
            Service.Get serviceGet = new Service.Get { Body = get.Body };
            // Both one-shot receivers are attached before the post. A state answer is replaced by
            // a new proxy Msrsex1State because the proxy response port takes only the proxy type.
            Arbiter.Receive<Service.Msrsex1State>(false, serviceGet.ResponsePort.P0, state => get.ResponsePort.Post(new Msrsex1State())).Execute();
            Arbiter.Receive<Fault>(false, serviceGet.ResponsePort.P1, get.ResponsePort.Post).Execute();
            port.Post(serviceGet);
        }

        /// <summary>
        /// Prints what came back: the answer's type, or Fault.
        /// </summary>
        private static void Print<T>(string name, PortSet<T, Fault> response)
        {
            // Test only dequeues what was already posted, so this relies on the stub ports
            // delivering during the call.
            object answer = response.P0.Test();
            Console.WriteLine("{0}: {1}", name, (answer ?? response.P1.Test()).GetType().Name);
        }
    }
}
