/*
 * Error severities: Warning 0, Critical 1, Unknown 2.
 */
using System;

namespace Talbevia.Contracts
{
    [Serializable]
    public enum ErrorType
    {
        Warning,
        Critical,
        Unknown
    }
}
