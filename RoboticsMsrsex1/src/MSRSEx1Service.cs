/*
 * Runs a DSS service that ties an XInput gamepad's D-pad to four digital outputs of a Phidget
 * interface kit. Both devices are declared as partners that the runtime creates with the service.
 * At start-up, Start subscribes to gamepad notifications. Each D-pad change goes to
 * GamepadDpadHandler, which issues one SetOutput request per direction. Apart from that, the
 * service answers only Get, Lookup and Drop on its main port, and Get returns a state object with
 * no fields.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using W3C.Soap;


using Phidgets.Robotics.Services.Proxy;
using Phidgets.Robotics.Services.PhidgetInterfaceKitBoards.Proxy;


using xInput = Microsoft.Robotics.Services.Sample.XInputGamepad.Proxy;


namespace Robotics.Msrsex1
{
    #region Service class

    [DisplayName("Msrsex1")]
    [Description("The Msrsex1 Service")]
    [Contract(Contract.Identifier)]
    public class Msrsex1Service : DsspServiceBase
    {
        /// <summary>
        /// Service state
        /// </summary>
        Msrsex1State _state = new Msrsex1State();

        /// <summary>
        /// Main service port
        /// </summary>
        [ServicePort("/msrsex1", AllowMultipleInstances = false)]
        private Msrsex1Operations _mainPort = new Msrsex1Operations();

        /// <summary>
        /// CreateAlways makes the runtime start a new interface-kit service instance for this
        /// partner rather than binding to an existing one.
        /// </summary>
        [Partner("PhidgetInterfaceKit",
            Contract = "http://schemas.phidgets.com/2006/08/phidgetinterfacekitboards.html",
            CreationPolicy = PartnerCreationPolicy.CreateAlways)]
        private PhidgetInterfaceKitBoardsOperations _ikPort = new PhidgetInterfaceKitBoardsOperations();

        /// <summary>
        /// The gamepad partner is also always created, and its notifications reach this service
        /// only through the subscription made in Start.
        /// </summary>
        [Partner("XInputGamepad", 
            Contract = "http://schemas.microsoft.com/robotics/2006/09/xinputgamepad.html",
            CreationPolicy = PartnerCreationPolicy.CreateAlways)]
        xInput.XInputGamepadOperations _gamepadPort = new xInput.XInputGamepadOperations();

        public Msrsex1Service (DsspServiceCreationPort creationPort) : base(creationPort)
        {
        }

        protected override void Start()
        {
            // The base start-up has to run first, because it sets the service up on the runtime
            // before any partner messaging begins.
            base.Start();

            // Subscribe to all phidget signals:
            _ikPort.SelectiveSubscribe(null,new PhidgetInterfaceKitBoardsOperations());

            // Subscribe to gamepad events:
            xInput.XInputGamepadOperations gpPort = new xInput.XInputGamepadOperations();
            // The receiver is persistent (true), so it handles every DPadChanged posted to gpPort,
            // not just the first; no receiver is activated here for any other gamepad notification
            // type.
            Activate(Arbiter.Receive<xInput.DPadChanged>(true, gpPort, GamepadDpadHandler));
            // The subscription directs the gamepad partner's notifications into gpPort, where the
            // receiver above picks up the DPadChanged ones.
            _gamepadPort.Subscribe(gpPort);
        }

        #region Service handlers

            /// <summary>
            /// Get Handler
            /// </summary>
            /// <param name="get"></param>
            /// <returns></returns>
            [ServiceHandler(ServiceHandlerBehavior.Exclusive)]
            public virtual IEnumerator<ITask> GetHandler(Get get)
            {
                // The handler is exclusive, so it doesn't run alongside other exclusive handlers
                // of this service.
                get.ResponsePort.Post(_state);
                yield break;
            }

        #endregion


        #region XInput Gamepad event handlers

            /// <summary>
            /// Handles DPad button events from the xInput controller.
            /// </summary>
            /// <param name="msg">Xinput gamepad event message</param>
            public void GamepadDpadHandler(xInput.DPadChanged msg)
            {
                // Every change sets all four channels, whatever changed. For example, pressing
                // only Up turns channel 0 on and channels 1, 2 and 3 off.
                xInput.DPad dpad = msg.Body;
                SetOutput(0, dpad.Up);
                SetOutput(1, dpad.Down);
                SetOutput(2, dpad.Left);
                SetOutput(3, dpad.Right);
            }

  
        #endregion

        #region Phidget Signal Handlers

        /// <summary>
        /// Sets an output channel on the device.
        /// </summary>
        /// <param name="index">Channel index</param>
        /// <param name="enabled">On/Off</param>
        public void SetOutput(int index, bool enabled)
        {
            SetOutputRequestType req = new SetOutputRequestType();
            req.Index = index;
            req.State = enabled;
            // The request is posted without waiting for the partner's response.
            _ikPort.SetOutput(req);
        }

        #endregion


    }

    #endregion

    #region Service contract class

    public sealed class Contract
    {
        /// <summary>
        /// The Contract attribute on the service reads this value as the service's contract
        /// identifier.
        /// </summary>
        public const string Identifier = "http://schemas.tempuri.org/2007/04/msrsex1.html";
    }

    #endregion


    #region Service state

    /// <summary>
    /// The class declares no members, so Get responses carry an empty state.
    /// </summary>
    [DataContract]
    public class Msrsex1State
    {
    }

    #endregion

    #region Service operations port

    /// <summary>
    /// Msrsex1Operations Port
    /// </summary>
    public class Msrsex1Operations : PortSet<DsspDefaultLookup, DsspDefaultDrop, Get>
    {
    }

    #endregion

    #region Service operation signatures

    /// <summary>
    /// Get Operation signature
    /// </summary>
    public class Get : Get<GetRequestType, PortSet<Msrsex1State, Fault>>
    {
    }

    #endregion


}
