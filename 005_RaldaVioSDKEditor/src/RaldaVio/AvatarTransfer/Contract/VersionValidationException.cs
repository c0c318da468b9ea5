/*
 * An exception for a failed version check, whose IsNewerFormat flag is false unless the caller
 * sets it.
 */
using System;

namespace RaldaVio.AvatarTransfer.Contract
{
    [Serializable]
    internal class VersionValidationException : Exception
    {
        public VersionValidationException(string message, bool isNewerFormat = false) : base(message)
        {
            IsNewerFormat = isNewerFormat;
        }

        public bool IsNewerFormat { get; }
    }
}
