// Stand-ins for the proxies of the service's partner devices, a Phidget InterfaceKit board and an
// XInput gamepad: one of each, in memory.
using System.Collections.Generic;

using Microsoft.Ccr.Core;
using Phidgets.Robotics.Services.Proxy;

namespace Phidgets.Robotics.Services.Proxy
{
    public class SetOutputRequestType
    {
        public int Index;
        public bool State;
    }
}

namespace Phidgets.Robotics.Services.PhidgetInterfaceKitBoards.Proxy
{
    /// <summary>
    /// The one board: its output channels hold what SetOutput set.
    /// </summary>
    public class PhidgetInterfaceKitBoardsOperations
    {
        public static readonly bool[] Outputs = new bool[8];

        /// <summary>
        /// The board sends no notifications, so a subscription needs nothing kept.
        /// </summary>
        public void SelectiveSubscribe(object request, PhidgetInterfaceKitBoardsOperations notificationPort)
        {
        }

        public void SetOutput(SetOutputRequestType request)
        {
            Outputs[request.Index] = request.State;
        }
    }
}

namespace Microsoft.Robotics.Services.Sample.XInputGamepad.Proxy
{
    public class DPad
    {
        public bool Up;
        public bool Down;
        public bool Left;
        public bool Right;
    }

    public class DPadChanged
    {
        public DPad Body;
    }

    /// <summary>
    /// The one gamepad: the host sets its D-pad, and each subscriber gets a DPadChanged.
    /// </summary>
    public class XInputGamepadOperations : Port<DPadChanged>
    {
        private static readonly List<XInputGamepadOperations> _subscribers = new List<XInputGamepadOperations>();

        public void Subscribe(XInputGamepadOperations notificationPort)
        {
            _subscribers.Add(notificationPort);
        }

        public static void SetDPad(DPad dpad)
        {
            foreach (XInputGamepadOperations subscriber in _subscribers)
            {
                subscriber.Post(new DPadChanged { Body = dpad });
            }
        }
    }
}
