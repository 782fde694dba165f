/*
 * Routes notifications from publishers to subscribers through an Events object. A publisher calls
 * an On method, which raises the matching event with the given sender and arguments; if no handler
 * is attached, nothing happens. Most events belong to one instance, so publisher and subscriber
 * must share the same Events object. RegisterDialogReset and RunCalculationFinished are static and
 * reach their subscribers whichever instance raises them. The argument classes carry the payload;
 * all except QuaryArgs derive from SELLARIOEventArgs and inherit its message, error text, popup
 * flag and data slot.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;

#region

using System;

#endregion

namespace DrasaVan.Notification
{
    public class Events
    {
        #region Notification Events

        public delegate void ActivatedHandler(object sender, JobArgs args);

        public delegate void BLLErrorHandler(object sender, ErrorInfoArgs args);

        public delegate void CloudEventHandler(object sender, JobArgs args);

        public delegate void DALErrorHandler(object sender, ErrorInfoArgs args);

        /// <summary>
        /// Takes no sender or arguments, so handlers of NotifyDialog and RegisterDialogReset learn
        /// only that the event fired.
        /// </summary>
        public delegate void DialogEventHandler();

        public delegate void EntityAddedHandler(object sender, EntityArgs args);

        public delegate void EntityFoundHandler(object sender, EntityArgs args);

        public delegate void EntityQuariedHandler(object sender, QuaryArgs args);

        public delegate void EntityQuaryStartedHandler(object sender, QuaryArgs args);

        public delegate void EntityUpdatedHandler(object sender, EntityArgs args);

        public delegate void ErrorHandler(object sender, ErrorInfoArgs args);

        public delegate void JobDoneHandler(object sender, JobArgs args);

        public delegate void JobStartedHandler(object sender, JobArgs args);

        public delegate void NotifiedHandler(object sender, JobArgs args);

        public delegate void ReportCreatedHandler(object sender, ReportArgs args);

        public delegate void ReportErrorHandler(object sender, ReportArgs args);

        public delegate void ReportProgressHandler(object sender, ReportArgs args);

        public delegate void ReportStartedHandler(object sender, ReportArgs args);

        public delegate void ResetRegisterDialogSettingEventHandler();

        public delegate void RunCalculationFinishEventHandler(object data);

        public delegate void StackStartEventHandler(object sender, JobArgs args);

        public delegate void StackStopEventHandler(object sender, JobArgs args);

        /// <summary>
        /// Static events keep their handlers for the life of the process until they are removed,
        /// and every Events instance shares them.
        /// </summary>
        public static event ResetRegisterDialogSettingEventHandler RegisterDialogReset;

        public static event RunCalculationFinishEventHandler RunCalculationFinished;

        #endregion

        #region Notification Events

        /// <summary>
        /// Instance events: a handler added on one Events object is not called when another
        /// object's On method runs.
        /// </summary>
        public event NotifiedHandler Notify;

        public event ActivatedHandler Activated;

        public event JobStartedHandler JobStarted;

        public event JobDoneHandler JobDone;

        public event EntityFoundHandler EntityFound;

        public event EntityAddedHandler EntityAdded;

        public event EntityUpdatedHandler EntityUpdated;

        public event EntityQuariedHandler EntityQuaryStarted;

        public event EntityQuariedHandler EntityQuaried;

        public event ReportStartedHandler ReportStarted;

        public event ReportCreatedHandler ReportCreated;

        public event ReportProgressHandler ReportProgress;

        public event ReportErrorHandler ReportError;

        public event DALErrorHandler DALError;

        public event BLLErrorHandler BLLError;

        public event ErrorHandler Error;

        public event CloudEventHandler Cloud;

        public event StackStartEventHandler StackStart;

        public event StackStopEventHandler StackStop;

        public event DialogEventHandler NotifyDialog;


        #endregion

        #region Notification Methods

        /// <summary>
        /// Wraps a bare message in a new JobArgs, so Status stays None, ErrorMessage is empty and
        /// DisplayPopupMessage is false.
        /// </summary>
        public void OnNotify(object sender, string message)
        {
            var args = new JobArgs {Message = message};
            // The null-conditional call skips raising when no handler is attached. Attached
            // handlers run synchronously on the caller's thread in the order they were added, and
            // an exception from one stops the rest and reaches the caller.
            Notify?.Invoke(sender, args);
        }

        public void OnNotify(object sender, JobArgs args)
        {
            Notify?.Invoke(sender, args);
        }

        public void OnActivated(object sender, JobArgs args)
        {
            Activated?.Invoke(sender, args);
        }

        public void OnJobStarted(object sender, JobArgs args)
        {
            JobStarted?.Invoke(sender, args);
        }

        public void OnJobDone(object sender, JobArgs args)
        {
            JobDone?.Invoke(sender, args);
        }

        public void OnEntityFound(object sender, EntityArgs args)
        {
            EntityFound?.Invoke(sender, args);
        }

        public void OnEntityAdded(object sender, EntityArgs args)
        {
            EntityAdded?.Invoke(sender, args);
        }

        public void OnEntityUpdated(object sender, EntityArgs args)
        {
            EntityUpdated?.Invoke(sender, args);
        }

        public void OnEntityQuaried(object sender, QuaryArgs args)
        {
            EntityQuaried?.Invoke(sender, args);
        }

        public void OnEntityQuaryStarted(object sender, QuaryArgs args)
        {
            EntityQuaryStarted?.Invoke(sender, args);
        }

        public void OnReportStarted(object sender, ReportArgs args)
        {
            ReportStarted?.Invoke(sender, args);
        }

        public void OnReportCreated(object sender, ReportArgs args)
        {
            ReportCreated?.Invoke(sender, args);
        }

        public void OnReportProgress(object sender, ReportArgs args)
        {
            ReportProgress?.Invoke(sender, args);
        }

        public void OnReportError(object sender, ReportArgs args)
        {
            ReportError?.Invoke(sender, args);
        }

        public void OnError(object sender, ErrorInfoArgs args)
        {
            Error?.Invoke(sender, args);
        }

        public void OnDALError(object sender, ErrorInfoArgs args)
        {
            DALError?.Invoke(sender, args);
        }

        public void OnBLLError(object sender, ErrorInfoArgs args)
        {
            BLLError?.Invoke(sender, args);
        }

        public void OnCloudEvent(object sender, JobArgs args)
        {
            Cloud?.Invoke(sender, args);
        }

        public void OnStackStartEvent(object sender, JobArgs args)
        {
            StackStart?.Invoke(sender, args);
        }

        public void OnStackStopEvent(object sender, JobArgs args)
        {
            StackStop?.Invoke(sender, args);
        }

        public void OnNotifyDialog()
        {
            NotifyDialog?.Invoke();
        }

        /// <summary>
        /// Raises a static event from an instance method, so calling it on any Events object
        /// reaches all subscribers of RegisterDialogReset.
        /// </summary>
        public void OnRegisterDialogSettingReset()
        {
            RegisterDialogReset?.Invoke();
        }

        /// <summary>
        /// The payload is passed as a plain object, so handlers must cast it themselves.
        /// </summary>
        public void OnRunCalculationFinished( object data)
        {
            RunCalculationFinished?.Invoke(data);
        }

        #endregion
    }

    /// <summary>
    /// SerializableAttribute is not inherited, so it marks this class only; each derived argument
    /// class needs its own attribute to count as serializable.
    /// </summary>
    [Serializable]
    public class SELLARIOEventArgs : EventArgs
    {
        /// <summary>
        /// A public field rather than a property; it defaults to false, so no popup is requested
        /// unless a constructor or a caller sets it.
        /// </summary>
        public bool DisplayPopupMessage = false;

        /// <summary>
        /// The text properties start as empty strings, not null, so reading them before assignment
        /// gives an empty string.
        /// </summary>
        public string ErrorMessage { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        public object Data { get; set; }

        public SELLARIOEventArgs()
        {
        }

        public SELLARIOEventArgs(string errorMsg, string message, bool displayMessage)
        {
            ErrorMessage = errorMsg;
            Message = message;
            DisplayPopupMessage = displayMessage;
        }
    }

    public class EntityArgs : SELLARIOEventArgs
    {
        public string Id { get; set; } = string.Empty;

        public string Type { get; set; } = string.Empty;

        public string Method { get; set; } = string.Empty;

        public EntityArgs()
        {
        }

        /// <summary>
        /// A single string argument selects this overload over EntityArgs(object): new
        /// EntityArgs("Site") sets Type to "Site" and leaves Id and Data unset. Only a non-string
        /// argument reaches the object overload.
        /// </summary>
        public EntityArgs(string type)
        {
            Type = type;
        }

        public EntityArgs(string type, string id)
        {
            Type = type;
            Id = id;
        }

        /// <summary>
        /// Stores only the payload; Type, Id and Method stay empty strings.
        /// </summary>
        public EntityArgs(object data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Does not derive from SELLARIOEventArgs, so it carries no message or data, only a count fixed
    /// at construction.
    /// </summary>
    public class QuaryArgs
    {
        public QuaryArgs(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    public class ReportArgs : SELLARIOEventArgs
    {
        /// <summary>
        /// Both counters start at 0, and nothing here checks that CurrentJob stays within
        /// TotalJobs. A handler that divides them for a percentage must guard against TotalJobs
        /// being 0.
        /// </summary>
        public int CurrentJob { get; set; } = default;

        public int TotalJobs { get; set; } = default;

        public ReportArgs()
        {
        }

        /// <summary>
        /// Sets only ErrorMessage; both counters stay 0.
        /// </summary>
        public ReportArgs(string errMsg)
        {
            ErrorMessage = errMsg;
        }
    }

    public class JobArgs : SELLARIOEventArgs
    {
        /// <summary>
        /// Status starts as None, so a JobArgs built without setting it reports no status.
        /// </summary>
        public Helper.JobStatus Status { get; set; } = Helper.JobStatus.None;

        public JobArgs()
        {
        }
    }

    public class ErrorInfoArgs : SELLARIOEventArgs
    {
        public string Details { get; set; } = string.Empty;

        public string Source { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so it holds the enum value whose underlying number is 0 until set.
        /// </summary>
        public Helper.OperationMode OperationMode { get; set; }

        /// <summary>
        /// Null unless assigned, including after either constructor.
        /// </summary>
        public ComputableEntity Entity { get; set; }

        public ErrorInfoArgs()
        {
        }

        /// <summary>
        /// Leaves OperationMode, Entity and Data at their defaults, and DisplayPopupMessage stays
        /// false.
        /// </summary>
        public ErrorInfoArgs(string errorMsg, string details, string source)
        {
            ErrorMessage = errorMsg;
            Details = details;
            Source = source;
        }
    }
}
