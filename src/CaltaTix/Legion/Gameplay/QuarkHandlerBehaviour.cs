using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion.Gameplay
{
    /// <summary>
    /// Quark side of a battle scene: the tournament the scene plays. In bomb mode it sets up the
    /// sibling BombModeControllerBehaviour, passes bomb actions between it and the server, and sets
    /// the bomb up at the start of every round once the local player is there.
    /// </summary>
    public class QuarkHandlerBehaviour : LegionBehaviour
    {
        private BombModeControllerBehaviour _bombMode;
        private bool _bombSetupPending;
        private bool _roomKnown;

        public RemoteTournament CurrentTournament
        {
            get { return CoreModel.QuarkTournament; }
        }

        private void Start()
        {
            _bombMode = GetComponent<BombModeControllerBehaviour>();
        }

        /// <summary>Once the room's data is there: a bomb-mode room sets the bomb controller up, any other switches it off.</summary>
        private void SetUpBombMode()
        {
            // A custom bomb game is a TeamSquad room with the bomb flag set.
            if (CurrentTournament.GameType != QuarkRoomType.BombMode && !CurrentTournament.Room.Params.BombMode)
            {
                _bombMode.enabled = false;
                _bombMode = null;
                return;
            }

            _bombMode.Inject(new BombModeControllerBehaviour.InjectionPack
            {
                PW_SpawnSystem = FindObjectOfType<PW_SpawnSystem>(),
                QuarkHandlerBehaviour = this,
                BombTimerSec = CurrentTournament.Room.Params.BombSeconds,
                BombSetTimerSec = CoreModel.GameConfig.Project.BombPlantSeconds,
                BombDiffuseTimerSec = CoreModel.GameConfig.Project.BombDiffuseSeconds
            });
            _bombMode.OnSendQuarkMessage += OnSendBombAction;
            CurrentTournament.OnBombAction += _bombMode.HandleQuarkBombEvent;
            CurrentTournament.SubroundRestarted += OnSubroundRestarted;
            // The controller switches itself off when it is enabled before the injection.
            _bombMode.enabled = true;
            _bombSetupPending = true;
        }

        private void Update()
        {
            if (!_roomKnown && _bombMode != null && CurrentTournament.IsRoomReady)
            {
                _roomKnown = true;
                SetUpBombMode();
            }
            if (_bombSetupPending && _bombMode.enabled && CurrentTournament.IsStarted && Utilities.CurrentPlayer != null)
            {
                // Retried every frame until the map's bomb set points are there.
                _bombSetupPending = !_bombMode.TrySetupBombMode();
            }
        }

        private void OnDestroy()
        {
            if (_bombMode != null && CoreModel != null)
            {
                _bombMode.OnSendQuarkMessage -= OnSendBombAction;
                CurrentTournament.OnBombAction -= _bombMode.HandleQuarkBombEvent;
                CurrentTournament.SubroundRestarted -= OnSubroundRestarted;
            }
        }

        private void OnSendBombAction(BombActionType action, int setPointIndex)
        {
            CurrentTournament.SentBombActionToServer(action, setPointIndex);
        }

        private void OnSubroundRestarted()
        {
            _bombSetupPending = true;
        }
    }
}
