// Stand-in for the Concurrency and Coordination Runtime (Microsoft.Ccr.Core): a receiver runs at
// once on the posting thread.
using System;
using System.Collections.Generic;

namespace Microsoft.Ccr.Core
{
    public interface ITask
    {
        void Execute();
    }

    public sealed class Receiver : ITask
    {
        private readonly Action _attach;

        public Receiver(Action attach)
        {
            _attach = attach;
        }

        public void Execute()
        {
            _attach();
        }
    }

    internal interface IPort
    {
        void Receive(Action<object> handler);
    }

    /// <summary>
    /// Hands each posted message to its receiver, or keeps it while the port has none.
    /// </summary>
    public class Port<T> : IPort
    {
        private readonly Queue<T> _kept = new Queue<T>();
        private Action<T> _handler;
        private bool _persist;

        public void Post(T item)
        {
            Action<T> handler = _handler;
            if (handler == null)
            {
                _kept.Enqueue(item);
                return;
            }
            if (!_persist)
            {
                _handler = null;
            }
            handler(item);
        }

        public T Test()
        {
            return _kept.Count > 0 ? _kept.Dequeue() : default(T);
        }

        internal void Attach(bool persist, Action<T> handler)
        {
            _persist = persist;
            _handler = handler;
            while (_handler != null && _kept.Count > 0)
            {
                Post(_kept.Dequeue());
            }
        }

        void IPort.Receive(Action<object> handler)
        {
            Attach(true, message => handler(message));
        }
    }

    public class PortSet<T0, T1>
    {
        public readonly Port<T0> P0 = new Port<T0>();
        public readonly Port<T1> P1 = new Port<T1>();

        public void Post(T0 item)
        {
            P0.Post(item);
        }

        public void Post(T1 item)
        {
            P1.Post(item);
        }
    }

    public class PortSet<T0, T1, T2> : PortSet<T0, T1>
    {
        public readonly Port<T2> P2 = new Port<T2>();

        public void Post(T2 item)
        {
            P2.Post(item);
        }
    }

    public static class Arbiter
    {
        /// <summary>
        /// Gives a receiver for the port; persist false receives one message only.
        /// </summary>
        public static ITask Receive<T>(bool persist, Port<T> port, Action<T> handler)
        {
            return new Receiver(() => port.Attach(persist, handler));
        }
    }
}
