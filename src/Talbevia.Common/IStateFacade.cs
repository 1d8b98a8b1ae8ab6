/*
 * Entry point of a state facade: it selects one trigger and returns a fluent configurator for it.
 */
namespace Talbevia.Common
{
    public interface IStateFacade<TState, in TTrigger>
        where TState : struct
        where TTrigger : struct
    {
        ITriggerFacade<TState> ByTrigger(TTrigger trigger);
    }
}
