/*
 * Lets the user pick a game server, either from buttons built from the configured server list or
 * by typing a host and port, and then asks the shared ConnectionManager to connect. Awake builds
 * the buttons, seeds the stored danceHost and dancePort keys with the inspector defaults when they
 * are absent, and fills the input fields from those keys. Whenever the panel is enabled, any
 * existing connection is dropped. Start then shows the button panel, wires the enter button and,
 * if the config asks for it, connects to the default server at once. Every connect path goes
 * through StartConnect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlleRio
{
    public class ChooseServer : MonoBehaviourPanel
    {

        [SerializeField] string defaultHost;
        [SerializeField] string defaultPort;
        [SerializeField] InputField hostField;
        [SerializeField] InputField portField;
        [SerializeField] Button enterButton;

        [SerializeField] GameObject buttonPanel;
        [SerializeField] GameObject inputPanel;
        [SerializeField] GameObject buttonPrefab;

        /// <summary>
        /// Defaults are written only when a key is missing, so an address saved by the enter button
        /// survives later launches and is what the fields show.
        /// </summary>
        private void Awake()
        {
            this.InitButton();
            if (!LocalInfo.HasKey("danceHost"))
                LocalInfo.SetString("danceHost", this.defaultHost);
            if (!LocalInfo.HasKey("dancePort"))
                LocalInfo.SetString("dancePort", this.defaultPort);

            this.hostField.text = LocalInfo.GetString("danceHost");
            this.portField.text = LocalInfo.GetString("dancePort");
        }

        /// <summary>
        /// Runs on every enable, so coming back to this panel tears down whatever connection was
        /// active.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("disconnect for init");
            ConnectionManager.GetInstance().Disconnect();
        }

        private void Start()
        {
            this.buttonPanel.SetActive(true);
            this.inputPanel.SetActive(false);
            // Manual entry ignores clicks while an attempt is already in progress. It saves the
            // typed host and port before connecting so they become the shown values next time.
            BasicFunc.AddButtonClickEvent(enterButton, () => {
                if (HostAndPortValid())
                {
                    if (ConnectionManager.GetInstance().IsConnecting())
                        return;
                    LocalInfo.SetString("danceHost", this.hostField.text);
                    LocalInfo.SetString("dancePort", this.portField.text);
                    StartConnect(hostField.text, portField.text);
                    return;
                }
                NotifyPanel.SendNotify("invalid host or port.");
            }, null);

            if (Config.Data.autoChooseDefaultServer)
                ChooseDefaultServer();
        }

        private void ChooseDefaultServer()
        {
            // find default server
            string host = Config.Data.DefaultServer.server;
            // Default and listed servers always use the configured phone port, and only the manual
            // input can choose another port.
            StartConnect(host, AppMode.Dance.getPort());
        }

        void Update()
        {
        }

        private bool HostAndPortValid()
        {
            return true;
        }

        /// <summary>
        /// Instantiates one button per ServerList entry and parents it under buttonPanel; an empty
        /// list builds none. Because server is declared inside the loop body, each click delegate
        /// captures its own host. Listed servers connect with the port from
        /// AppMode.Dance.getPort().
        /// </summary>
        private void InitButton()
        {
            ServerInfo[] serverList = Config.Data.ServerList;
            ServerInfo[] array = serverList;
            for (int i = 0; i < array.Length; i++)
            {
                ServerInfo serverInfo = array[i];
                string name = serverInfo.name;
                string server = serverInfo.server;
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.buttonPrefab);
                ChooseServerButton component = obj.GetComponent<ChooseServerButton>();
                component.SetInfo(name, server, AppMode.Dance.getPort());
                component.AddListener(delegate
                {
                    StartConnect(server, AppMode.Dance.getPort());
                });
                BasicFunc.SetParent(obj, this.buttonPanel);
            }
        }

        /// <summary>
        /// Disconnecting first means a new choice replaces a live or pending connection instead of
        /// overlapping it.
        /// </summary>
        void StartConnect(string host, string port)
        {
            if (ConnectionManager.GetInstance().IsConnected() || ConnectionManager.GetInstance().IsConnecting())
            {
                Debug.Log("disconnect before connect");
                ConnectionManager.GetInstance().Disconnect();
            }
            string connecting = "Connecting To " + host + ":" + port;
            ConnectionManager.GetInstance().Connect(host, port);
        }

        void CancelConnect()
        {
            ConnectionManager.GetInstance().Disconnect();
        }

        /// <summary>
        /// The back action quits the whole app mode rather than returning to a previous page.
        /// </summary>
        protected override void Back()
        {
            AppModeManager.GetInstance().Quit();
        }

        /// <summary>
        /// Start leaves the two panels in opposite states, so flipping both keeps exactly one of
        /// them visible.
        /// </summary>
        public void SwitchChooseMethod()
        {
            this.buttonPanel.SetActive(!this.buttonPanel.activeSelf);
            this.inputPanel.SetActive(!this.inputPanel.activeSelf);
        }

    }
}
