/*
 * Keeps a single game-wide state (main menu, tutorial or game) that survives scene loads, plus a
 * list of messages tagged with the state they apply to. Awake keeps only the first instance alive.
 * Start and each level load re-derive the state from the Utilities checks. Other code queues a
 * message with AddStateMessage, polls HasMessageOnCurrentState (which matches only messages whose
 * tagged state equals the current one) and removes a handled message with DestroyMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CaltaTix.Legion
{
    public class LegionStateMachine : MonoBehaviour
    {
        #region fields
        [SerializeField]
        private LegionState _currentState;

        /// <summary>
        /// Pending messages in insertion order; duplicates are allowed, so the same type and state
        /// can appear more than once.
        /// </summary>
        private List<LegionStateMessage> _stateMessages = new List<LegionStateMessage>();
        #endregion

        /// <summary>
        /// Assignments through this property call OnStateChanged; writing the serialized field
        /// directly does not.
        /// </summary>
        private LegionState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
                OnStateChanged(_currentState);
            }
        }

        private void Awake()
        {
            // The count includes this instance, so any additional copy destroys itself and the
            // first instance keeps its list and state.
            var machines = FindObjectsOfType<LegionStateMachine>();
            if(machines.Length > 1)
            {
                Destroy(gameObject);
                return; 
            }
            DontDestroyOnLoad(gameObject);
        }
        private void OnStateChanged(LegionState newState)
        {

        }

        private void Start()
        {
            SetupCurrentState();
        }

        private void OnLevelWasLoaded(int level)
        {
            SetupCurrentState();
        }

        private void SetupCurrentState()
        {
            // The checks run in this order, so a scene where both the main-menu and tutorial
            // checks hold becomes MAINMENU, and a scene matching neither becomes GAME.
            if (Utilities.IsMainMenu())
                CurrentState = LegionState.MAINMENU;
            else if (Utilities.IsTutorial())
                CurrentState = LegionState.TUTORIAL;
            else CurrentState = LegionState.GAME;
        }

        #region processors
        /// <summary>
        /// Returns the first match in insertion order, or null if there is none; the message stays
        /// in the list until DestroyMessage removes it.
        /// </summary>
        public LegionStateMessage HasMessageOnCurrentState(LegionStateMessageType message)
        {
            foreach (var msg in _stateMessages)
            {
                if (msg._messageType != message)
                    continue;
                if (msg._requaredState != GetCurrentState())
                    continue;
                return msg;
            }
            return null;
        }

        public LegionState GetCurrentState()
        {
            return CurrentState;
        }

        public void AddStateMessage(LegionStateMessageType messageType, LegionState state = LegionState.NONE)
        {
            // NONE means the state at call time, so a message added during TUTORIAL without a
            // state argument matches only while the state is TUTORIAL.
            if (state == LegionState.NONE)
                state = GetCurrentState();
            _stateMessages.Add(new LegionStateMessage(messageType, state));
        }

        public void DestroyMessage(LegionStateMessage message)
        {
            if(message == null)
            {
                throw new NullReferenceException("Message for destroying is null");
            }
            // Removes the first element equal to the argument, by reference since the class has no
            // Equals override; a message not in the list leaves the list unchanged.
            _stateMessages.Remove(message);
        }
        #endregion
    }
    /// <summary>
    /// Pairs a message type with the state in which HasMessageOnCurrentState will return it.
    /// </summary>
    public class LegionStateMessage
    {
        public LegionStateMessageType _messageType;
        public LegionState _requaredState;
        public LegionStateMessage(LegionStateMessageType type, LegionState state)
        {
            _messageType = type;
            _requaredState = state;
        }
    }
}
