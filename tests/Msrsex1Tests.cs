/*
 * Runs the msrsex1 service in the in-memory host: it creates the service through the constructor
 * port, presses D-pad states on the gamepad stub, reads the board stub's outputs, and checks the
 * generated proxy helpers. The board outputs, the gamepad subscribers and the service directory
 * are all static, so state left by one test is seen by the next.
 */
using System.Reflection;

using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Dss.Services.Constructor;
using Microsoft.Robotics.Services.Sample.XInputGamepad.Proxy;
using Phidgets.Robotics.Services.PhidgetInterfaceKitBoards.Proxy;
using Xunit;

namespace Robotics.Msrsex1.Tests
{
    public class Msrsex1Tests
    {
        /// <summary>
        /// Creates the service as the host does, then drives the gamepad and asks for its state.
        /// </summary>
        [Fact]
        public void CreatedServiceMirrorsTheDPadOnTheBoardAndAnswersGet()
        {
            Assembly.Load("RoboticsMsrsex1");
            // A Fault would arrive on P1, so a non-null Test on P0 means a loaded type carried the
            // contract and was started.
            Assert.NotNull(Proxy.Contract.CreateService(new ConstructorPort()).P0.Test());

            bool[][] states = { new[] { true, false, true, false }, new[] { false, true, false, true } };
            foreach (bool[] state in states)
            {
                XInputGamepadOperations.SetDPad(new DPad { Up = state[0], Down = state[1], Left = state[2], Right = state[3] });
                // The range [0..4] takes channels 0 to 3, so Up, Down, Left and Right must land on
                // them in that order.
                Assert.Equal(state, PhidgetInterfaceKitBoardsOperations.Outputs[0..4]);
            }

            Get get = new Get();
            ((Msrsex1Operations)DsspServiceBase.Directory["/msrsex1"]).Post(get);
            Assert.IsType<Msrsex1State>(get.ResponsePort.P0.Test());
        }

        [Fact]
        public void ServiceModelHoldsOneSummaryForTheContract()
        {
            Assert.Equal(Proxy.Contract.Identifier, Assert.Single(Proxy.Contract.ServiceModel()).Contract);
        }

        [Fact]
        public void HelperGivenNullBodyPostsDefaultBodyAndReturnsItsResponsePort()
        {
            Proxy.Msrsex1Operations port = new Proxy.Msrsex1Operations();
            var response = port.Get(null);
            Proxy.Get get = port.P2.Test();
            Assert.NotNull(get.Body);
            Assert.Same(get.ResponsePort, response);
        }
    }
}
