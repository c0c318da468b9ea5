/*
 * Message kinds are distinct bits, so ERROR | INFO yields 10.
 */
using System;

namespace RaldaVio.SDK.Validation.Message
{
    [Serializable]
    [Flags]
    public enum ValidationMessageType
    {
        Invalid = 0,
        DefaultValidation = 1,
        ERROR = 2,
        EXCEPTION = 4,
        INFO = 8,
    }
}
