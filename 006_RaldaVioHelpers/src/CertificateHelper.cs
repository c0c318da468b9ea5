/*
 * Compares signing certificates and reads the certificate that signed a running process's
 * executable. IsValid treats two certificates as matching when their hash strings are equal, and
 * can also require equal public key strings. The process functions load the signer certificate
 * from the main module's file. Failures are logged with the caller's location and become false or
 * null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Assertions;

namespace RaldaVio.Helpers
{
    public static class CertificateHelper
    {
        public static bool IsValid(this X509Certificate2 original, X509Certificate2 certificate2, bool isExtendedChecking = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (original == null || certificate2 == null) return false;
                
                // Ordinal string Equals; the public key comparison runs only after the hashes
                // already match, so extended checking can only narrow a match.
                var isValid = original?.GetHashString()?.Equals(certificate2?.GetHashString()) ?? false;
                
                if (isValid && isExtendedChecking)
                    isValid = original?.GetPublicKeyString()?.Equals(certificate2?.GetPublicKeyString()) ?? false;
                
                return isValid;
            }
            catch (Exception ex)
            {
                ex?.Log("[CertificateHelper]: Exception while validating certificate!", true, false, caller, file, sourceLineNumber);
            }

            return false;
        }

        public static X509Certificate2 GetPublicCertificateFromProcess(Process process, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // MainModule can throw for a process this one cannot inspect, and an unsigned file
                // makes CreateFromSignedFile throw; both land in the catch and yield null.
                var processPath = process?.MainModule?.FileName;

                if (string.IsNullOrWhiteSpace(processPath) || !File.Exists(processPath)) return null;

                return new X509Certificate2(X509Certificate.CreateFromSignedFile(processPath));
            }
            catch (Exception ex)
            {
                ex?.Log("[CertificateHelper]: Failed get public certificate from process!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
        
        public static X509Certificate2 GetPublicCertificateFromCurrentProcess()
        {
            return GetPublicCertificateFromProcess(Process.GetCurrentProcess());
        }
    }
}
