using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Talbevia.Common.Extensions;
using Calnolin.Extensions;

namespace Talbevia.Common
{
    /// <summary>
    /// Provides simple state machine
    /// </summary>
    /// <typeparam name="TState">State enumeration type</typeparam>
    /// <typeparam name="TTrigger">Trigger enumeration type</typeparam>
    public class StateMachine<TState, TTrigger>
        where TState : struct
        where TTrigger : struct
    {
        #region Static and Readonly fields

        /// <summary>
        /// Entered only when _threadSafe is set; otherwise Fire takes no lock.
        /// </summary>
        private readonly object _locker;
        private readonly bool _threadSafe;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the StateMachine class
        /// </summary>
        public StateMachine()
            : this(default, threadSafe: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the StateMachine class
        /// </summary>
        /// <param name="state">Configures initial state</param>
        public StateMachine(TState state)
            : this(state, threadSafe: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the StateMachine class
        /// </summary>
        /// <param name="state">Configures initial state</param>
        /// <param name="threadSafe">Configures the machine to be threadsafe</param>
        public StateMachine(TState state, bool threadSafe)
        {
            State = state;
            // Start state, then trigger, then that trigger's configuration.
            Transitions = new Dictionary<TState, IDictionary<TTrigger, Trigger>>();
            _threadSafe = threadSafe;
            _locker = new object();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current state
        /// </summary>
        public TState State { get; private set; }

        #endregion

        #region Helpers

        private IDictionary<TState, IDictionary<TTrigger, Trigger>> Transitions { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Performs given trigger
        /// </summary>
        /// <param name="trigger">Trigger that should be performed</param>
        public void Fire(TTrigger trigger)
        {
            Fire(trigger, null);
        }

        /// <summary>
        /// Performs given trigger
        /// </summary>
        /// <param name="trigger">Trigger that should be performed</param>
        /// <param name="args">Trigger event args</param>
        public void Fire(TTrigger trigger, object args)
        {
            var lockAcquired = false;

            try
            {
                // The state is read under the lock as well, so that concurrent triggers each start
                // from the state the one before them left.
                if (_threadSafe)
                {
                    // The ref flag is set only once the lock is really taken, so the finally exits
                    // only a lock that was entered.
                    Monitor.Enter(_locker, ref lockAcquired);
                }

                Transitions.TryGetValue(State, out var triggers);

                if (triggers == null)
                {
                    throw new InvalidOperationException($"'{State}' state doesn't contain '{trigger}' trigger");
                }

                if (!triggers.ContainsKey(trigger))
                {
                    throw new InvalidOperationException($"Transition from '{State}' state by '{trigger}' is not configured");
                }

                var transition = triggers[trigger];

                // An ignored trigger changes nothing, runs no callback and throws nothing. The
                // same Ignore list applies to every start state configured together.
                if (transition.IgnoreStates.Contains(State))
                {
                    return;
                }

                // Runs after the ignore check, so an ignored trigger may lack a ToState without
                // throwing.
                transition.Validate();

                // With ViaState, OnPerform sees the intermediate state, and without it, the start
                // state. If OnPerform throws, State stays there and the target is never reached.
                if (transition.TransformState != null)
                    State = transition.TransformState.Value;
                
                // Callbacks run while the lock is held, so other threads' Fire calls wait. The
                // monitor is reentrant, so a Fire from inside a callback on the same thread goes
                // ahead.
                transition.OnPerform?.Invoke(State, args);

                State = transition.TargetState.Value;
                // OnChanged always sees the target state.
                transition.OnChanged?.Invoke(State, args);
            }
            finally
            {
                if (lockAcquired)
                {
                    Monitor.Exit(_locker);
                }
            }
        }

        /// <summary>
        /// Configures transitions from given states
        /// </summary>
        /// <param name="states">Non-empty array of start states</param>
        public IStateFacade<TState, TTrigger> SetupTransitionFrom(params TState[] states)
        {
            // Repeated setup for a state reuses that state's dictionary, so configurations merge
            // and later settings overwrite earlier ones.
            var statesTriggers = new List<IDictionary<TTrigger, Trigger>>();

            foreach (var state in states)
            {
                statesTriggers.Add(DictionaryExtensions.GetOrAdd(Transitions, state, k => new Dictionary<TTrigger, Trigger>()));
            }

            // Every setting made through the returned facade fans out to all given states. An
            // empty array yields a facade that configures nothing.
            return new AggregatedState(statesTriggers);
        }

        #endregion

        private class AggregatedState : IStateFacade<TState, TTrigger>
        {
            #region Fields

            private readonly IEnumerable<IDictionary<TTrigger, Trigger>> _statesTriggers;

            #endregion

            #region Constructors and Destructors

            /// <summary>
            /// Initializes a new instance of the AggregatedState class.
            /// </summary>
            /// <param name="statesTriggers">Non-empty</param>
            public AggregatedState(IEnumerable<IDictionary<TTrigger, Trigger>> statesTriggers)
            {
                // Copied so the state list cannot change after the facade is built.
                _statesTriggers = statesTriggers.ToList();
            }

            #endregion

            #region Public Methods and Operators

            /// <inheritdoc />
            public ITriggerFacade<TState> ByTrigger(TTrigger trigger)
            {
                var triggers = new List<Trigger>();

                foreach (var stateTrigger in _statesTriggers)
                {
                    // Asking again for the same state and trigger returns the same Trigger, so its
                    // values are overwritten, not duplicated.
                    triggers.Add(DictionaryExtensions.GetOrAdd(stateTrigger, trigger, k => new Trigger()));
                }

                return new AggregatedTrigger(triggers);
            }

            #endregion
        }

        private class AggregatedTrigger : ITriggerFacade<TState>
        {
            #region Fields

            private readonly IList<ITriggerFacade<TState>> _triggers;

            #endregion

            #region Constructors and Destructors

            /// <summary>
            /// Initializes a new instance of the AggregatedTrigger class.
            /// </summary>
            /// <param name="triggers">Non-empty list of triggers</param>
            public AggregatedTrigger(IEnumerable<Trigger> triggers)
            {
                // Every Trigger implements the interface, so none are dropped. Calling through the
                // interface reaches Trigger's explicit implementations.
                _triggers = triggers.OfType<ITriggerFacade<TState>>().ToList();
            }

            #endregion

            #region Public Methods and Operators

            /// <inheritdoc />
            public ITriggerFacade<TState> Ignore(params TState[] states)
            {
                // All triggers share the same states array instance.
                _triggers.ForEach(t => t.Ignore(states));
                return this;
            }

            /// <inheritdoc />
            public ITriggerFacade<TState> OnChanged(Action<TState, object> action)
            {
                _triggers.ForEach(t => t.OnChanged(action));
                return this;
            }

            /// <inheritdoc />
            public ITriggerFacade<TState> OnPerform(Action<TState, object> action)
            {
                _triggers.ForEach(t => t.OnPerform(action));
                return this;
            }

            /// <inheritdoc />
            public ITriggerFacade<TState> ToState(TState state)
            {
                _triggers.ForEach(t => t.ToState(state));
                return this;
            }

            /// <inheritdoc />
            public ITriggerFacade<TState> ViaState(TState state)
            {
                _triggers.ForEach(t => t.ViaState(state));
                return this;
            }

            #endregion
        }

        private class Trigger : ITriggerFacade<TState>
        {
            #region Constructors and Destructors

            /// <summary>
            /// Initializes a new instance of the Trigger class
            /// </summary>
            public Trigger()
            {
                // Starts empty so the Contains check in Fire works before Ignore is ever called.
                IgnoreStates = new TState[] { };
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets states ignoring trigger
            /// </summary>
            public TState[] IgnoreStates { get; private set; }

            /// <summary>
            /// Gets state changed action
            /// </summary>
            public Action<TState, object> OnChanged { get; private set; }

            /// <summary>
            /// Gets perform action
            /// </summary>
            public Action<TState, object> OnPerform { get; private set; }

            /// <summary>
            /// Gets target state
            /// </summary>
            public TState? TargetState { get; private set; }

            /// <summary>
            /// transform state
            /// </summary>
            public TState? TransformState { get; private set; }

            #endregion

            #region Public Methods and Operators

            /// <inheritdoc />
            public ITriggerFacade<TState> Ignore(params TState[] states)
            {
                // Replaces the list; a second call drops the states given earlier.
                IgnoreStates = states;
                return this;
            }

            /// <inheritdoc />
            ITriggerFacade<TState> ITriggerFacade<TState>.OnChanged(Action<TState, object> action)
            {
                // Holds one delegate; setting it again replaces the earlier action.
                OnChanged = action;
                return this;
            }

            /// <inheritdoc />
            ITriggerFacade<TState> ITriggerFacade<TState>.OnPerform(Action<TState, object> action)
            {
                OnPerform = action;
                return this;
            }

            /// <inheritdoc />
            ITriggerFacade<TState> ITriggerFacade<TState>.ToState(TState state)
            {
                TargetState = state;
                return this;
            }

            /// <inheritdoc />
            public ITriggerFacade<TState> ViaState(TState state)
            {
                TransformState = state;
                return this;
            }

            /// <summary>
            /// Only the target is required. ViaState and the callbacks are optional.
            /// </summary>
            public void Validate()
            {
                if (TargetState == null)
                {
                    throw new InvalidOperationException("Target state is not specified");
                }
            }

            #endregion
        }
    }
}
