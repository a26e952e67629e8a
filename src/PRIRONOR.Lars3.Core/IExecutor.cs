using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.DeviceInfo;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// States of the executor; a new executor is Idle.
    /// </summary>
    public enum ExecutorState
    {
        Idle,
        Switching,
        Canceling,
        ShuttingDown
    }

    /// <summary>
    /// Flags given to an activation.
    /// </summary>
    [Flags]
    public enum ActivationFlags
    {
        None = 0,

        /// <summary>
        /// The executable is sticky: a cancel without CancelationMode.CancelSticky leaves it.
        /// </summary>
        StartSticky = 1,

        /// <summary>
        /// The running executable is canceled before the new one is pushed.
        /// </summary>
        CancelPredecessor = 2,

        /// <summary>
        /// Started by the user from the menu.
        /// </summary>
        StartProcessing = 4,

        /// <summary>
        /// Started by the program without the user asking.
        /// </summary>
        Silence = 8
    }

    /// <summary>
    /// How far a cancel reaches.
    /// </summary>
    [Flags]
    public enum CancelationMode
    {
        Default = 0,

        /// <summary>
        /// Sticky executables are canceled too.
        /// </summary>
        CancelSticky = 1,

        /// <summary>
        /// The user leaves the running executable.
        /// </summary>
        Exit = 2
    }

    /// <summary>
    /// Runs executables on a stack: the top one's current activity is the one shown.
    /// </summary>
    public interface IExecutor : INotifyPropertyChanged
    {
        ExecutorState State { get; }

        IExecutable CurrentExecutable { get; }

        IActivity CurrentActivity { get; }

        string CurrentPath { get; }

        bool CanBack { get; }

        bool CanCancel { get; }

        Task BackAsync();

        Task<IActivity> ActivateActivityAsync(IItem item, ActivationFlags flags = ActivationFlags.None);

        Task<IActivity> ActivateActivityAsync(string activityName, ActivationFlags flags = ActivationFlags.None);

        Task<IExecutable> ActivateExecutableAsync(IItem item, ActivationFlags flags = ActivationFlags.None);

        Task<IExecutable> ActivateExecutableAsync(string executableName, ActivationFlags flags = ActivationFlags.None);

        Task CancelAsync();

        Task CancelAsync(CancelationMode mode);

        /// <summary>
        /// With suppressActivation the executable below the canceled one is not activated again.
        /// </summary>
        Task CancelAsync(CancelationMode mode, bool suppressActivation);

        Task ShutdownAsync();
    }
}
