namespace CaltaTix.Legion
{
    using UnityEngine;
    using Lepton;

    /// <summary>
    /// Creates the Model in Awake and keeps it across scene loads; only the first instance lives,
    /// a copy brought in by a later scene destroys itself. Pumps the Model every frame and disposes
    /// it when destroyed or on quit. ProxyAddress and ApiVersion must be set before Awake runs
    /// (on an inactive object), and a LeptonAccess must already exist, since the Model looks it up.
    /// </summary>
    public class LegionCoreHolder : MonoBehaviour
    {
        [SerializeField]
        private string _proxyAddress = ProxyGate.PRODUCTION;

        [SerializeField]
        private string _apiVersion = "1.0";

        public string ProxyAddress
        {
            get { return _proxyAddress; }
            set { _proxyAddress = value; }
        }

        public string ApiVersion
        {
            get { return _apiVersion; }
            set { _apiVersion = value; }
        }

        public Model CoreModel { get; private set; }

        private void Awake()
        {
            if (FindObjectsOfType<LegionCoreHolder>().Length > 1)
            {
                // Deactivated first, so that the components beside it (ViewDataHolder) never start
                // without a Model.
                gameObject.SetActive(false);
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            CoreModel = new Model(_proxyAddress, _apiVersion);
        }

        private void Update()
        {
            if (CoreModel != null)
            {
                CoreModel.Update();
            }
        }

        private void OnApplicationQuit()
        {
            DisposeModel();
        }

        private void OnDestroy()
        {
            DisposeModel();
        }

        private void DisposeModel()
        {
            if (CoreModel != null)
            {
                CoreModel.Dispose();
                CoreModel = null;
            }
        }
    }
}
