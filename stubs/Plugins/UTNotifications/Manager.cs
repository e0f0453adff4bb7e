// Stand-in for the UTNotifications push and local notification plug-in: records what the game sets,
// shows nothing and registers with no push provider, so no registration id is ever sent.
namespace UTNotifications
{
    public class Manager
    {
        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        static readonly Manager instance = new Manager();

        public static Manager Instance
        {
            get { return instance; }
        }

#pragma warning disable CS0067 // never raised: there is no push provider
        public event OnSendRegistrationIdHandler OnSendRegistrationId;
#pragma warning restore CS0067

        public bool initialized { get; private set; }
        public bool willHandleReceivedNotifications { get; private set; }
        public int startId { get; private set; }
        public bool incrementalId { get; private set; }
        public int badge { get; private set; }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            this.willHandleReceivedNotifications = willHandleReceivedNotifications;
            this.startId = startId;
            this.incrementalId = incrementalId;
            initialized = true;
            return true;
        }

        public void SetBadge(int badgeNumber)
        {
            badge = badgeNumber;
        }
    }
}
