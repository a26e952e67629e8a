// Stand-in for the maker's ServiceInterface library (a method run on an instrument, its state and results),
// written from this program's calls; not the library.
// The program's device families spell the states and errors differently; names that mean the same share a value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace ServiceInterface
{
    /// <summary>
    /// State of a method on the instrument.
    /// </summary>
    public enum MethodState
    {
        Idle = 0,
        Preparing = 1,
        Running = 2,
        RUNNING = Running,
        Executing = Running,
        Started = Running,
        /// <summary>Ended; <see cref="IMethod.GetError"/> tells how.</summary>
        Finished = 3,
        SUCCEEDED = Finished,
        CANCELLED = 4,
        FAILED = 5,
        ERROR = 6
    }

    /// <summary>
    /// How a method ended.
    /// </summary>
    public enum MethodError
    {
        None = 0,
        Nothing = None,
        Success = None,
        OK = None,
        Cancelled = 1,
        Failed = 2
    }

    /// <summary>
    /// Tells a method's new state.
    /// </summary>
    public class MethodStateEventArgs : EventArgs
    {
        public MethodStateEventArgs(MethodState state)
        {
            State = state;
        }

        public MethodState State { get; }
    }

    /// <summary>
    /// A file a method wrote on the instrument.
    /// </summary>
    public interface IMethodResult
    {
        string FileName { get; }
    }

    /// <summary>
    /// A method started on the instrument by <see cref="IDevice.ExecuteMethod"/>.
    /// </summary>
    public interface IMethod
    {
        void RegisterEventHandler(EventHandler<MethodStateEventArgs> handler);

        void DeregisterEventHandler(EventHandler<MethodStateEventArgs> handler);

        MethodState GetState();

        MethodError GetError();

        IEnumerable<IMethodResult> GetResults();

        /// <summary>Stops the method on the instrument.</summary>
        void Cancel();

        /// <summary>Releases what the method holds on the instrument, its result files included.</summary>
        void Cleanup();
    }

    internal class MethodResult : IMethodResult
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// The host's handle of a method; every query asks the instrument.
    /// </summary>
    internal class Method : IMethod
    {
        private readonly Device _device;
        private event EventHandler<MethodStateEventArgs> StateChanged;

        public Method(Device device, string id)
        {
            _device = device;
            Id = id;
        }

        public string Id { get; }

        public void RegisterEventHandler(EventHandler<MethodStateEventArgs> handler)
        {
            StateChanged += handler;
        }

        public void DeregisterEventHandler(EventHandler<MethodStateEventArgs> handler)
        {
            StateChanged -= handler;
        }

        public MethodState GetState()
        {
            return (MethodState)(int)Status()["State"];
        }

        public MethodError GetError()
        {
            return (MethodError)(int)Status()["Error"];
        }

        public IEnumerable<IMethodResult> GetResults()
        {
            return Status()["Results"].AsArray()
                .Select(r => (IMethodResult)new MethodResult { FileName = (string)r })
                .ToList();
        }

        public void Cancel()
        {
            _device.Call("CancelMethod", new JsonObject { ["Id"] = Id }, false);
        }

        public void Cleanup()
        {
            _device.Call("CleanupMethod", new JsonObject { ["Id"] = Id }, false);
        }

        internal void OnStateChanged(MethodState state)
        {
            StateChanged?.Invoke(this, new MethodStateEventArgs(state));
        }

        private JsonObject Status()
        {
            return _device.Call("GetMethodStatus", new JsonObject { ["Id"] = Id }, false).AsObject();
        }
    }
}
