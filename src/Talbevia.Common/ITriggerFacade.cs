/*
 * Fluent configuration interface for a trigger; each method returns ITriggerFacade<TState>, so
 * calls can be chained.
 */
using System;

namespace Talbevia.Common
{
    public interface ITriggerFacade<TState> where TState : struct
    {
        ITriggerFacade<TState> Ignore(params TState[] states);

        ITriggerFacade<TState> OnChanged(Action<TState, object> action);

        ITriggerFacade<TState> OnPerform(Action<TState, object> action);

        ITriggerFacade<TState> ToState(TState state);

        ITriggerFacade<TState> ViaState(TState state);
    }
}
