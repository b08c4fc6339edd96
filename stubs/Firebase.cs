// Stand-in for the Firebase Unity SDK (App, Analytics, Messaging, RemoteConfig): plain, nothing leaves the device.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; set; }
    }

    public static class FirebaseApp
    {
        /// <summary>
        /// Always reports Available at once, where the SDK checks the device's Google Play services
        /// and can report another status.
        /// </summary>
        public static CompletedTask<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return new CompletedTask<DependencyStatus>(DependencyStatus.Available);
        }
    }

    /// <summary>A completed task whose ContinueWith runs the continuation at once, on the caller's
    /// thread, and so do continuations chained inside it: the game's Firebase set-up then happens
    /// in the same frame every run.</summary>
    public class CompletedTask : Task
    {
        public CompletedTask() : base(() => { }) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task> continuation)
        {
            return base.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.None, InlineScheduler.Instance);
        }
    }

    public class CompletedTask<T> : Task<T>
    {
        public CompletedTask(T result) : base(() => result) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task<T>> continuation)
        {
            return base.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.None, InlineScheduler.Instance);
        }
    }

    class InlineScheduler : TaskScheduler
    {
        public static readonly InlineScheduler Instance = new InlineScheduler();
        protected override void QueueTask(Task task) { TryExecuteTask(task); }
        protected override bool TryExecuteTaskInline(Task task, bool wasQueued) { return TryExecuteTask(task); }
        protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// The event is dropped here; the SDK would record it and send it to Analytics.
        /// </summary>
        public static void LogEvent(string name, string parameterName, int parameterValue) { }
    }
}

namespace Firebase.Messaging
{
    public enum Error { }

    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public string From { get; set; } = "";
        public Uri Link { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    /// <summary>No message or token ever arrives.</summary>
    public static class FirebaseMessaging
    {
        public static bool TokenRegistrationOnInitEnabled { get; set; }
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        public static CompletedTask RequestPermissionAsync() { return new CompletedTask(); }
        /// <summary>
        /// No topic subscription is made, and the returned task is already done.
        /// </summary>
        public static CompletedTask SubscribeAsync(string topic) { return new CompletedTask(); }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Error, Throttled }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; set; }
        public FetchFailureReason LastFetchFailureReason { get; set; }
        public DateTime FetchTime { get; set; }
        public DateTime ThrottledEndTime { get; set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; set; }
    }

    /// <summary>Holds the defaults the game set; a fetch brings nothing new. A key the game gave no
    /// default throws, as the SDK does before it is set up.</summary>
    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// LastFetchStatus is Success from the start and stays so, whatever FetchAsync did; the SDK
        /// reports the real outcome of the last fetch.
        /// </summary>
        public static ConfigInfo Info { get; } = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success };

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (values)
                foreach (var kv in defaults)
                    values[kv.Key] = kv.Value;
        }

        public static ConfigValue GetValue(string key)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out object value))
                    throw new KeyNotFoundException("Remote config has no value for " + key);
                return new ConfigValue { StringValue = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) };
            }
        }

        public static Task FetchAsync() { return Task.FromResult(0); }

        public static bool ActivateFetched() { return false; }
    }
}
