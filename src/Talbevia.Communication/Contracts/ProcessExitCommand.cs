/*
 * Empty serializable command asking a helper process to exit; RemoteProcessClient raises Exit on
 * it.
 */
using System;
using Talbevia.Contracts;

namespace Talbevia.Communication.Contracts
{
    [Serializable]
    public class ProcessExitCommand : ICommand
    {
    }
}
