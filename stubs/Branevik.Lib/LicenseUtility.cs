// STAND-IN for the maker's licence check. It always refuses: no licence file, key, setting, date
// or argument makes ValidateLicenseFile true, so a normal start ends at the licence step.
using System;

namespace Branevik.Lib.Licensing
{
    public class LicenseUtility
    {
        public bool ValidateLicenseFile()
        {
            return false;
        }

        public string GetCustomerId()
        {
            throw new InvalidOperationException("No valid license was found.");
        }

        public string GetPasswordHash()
        {
            throw new InvalidOperationException("No valid license was found.");
        }
    }
}
