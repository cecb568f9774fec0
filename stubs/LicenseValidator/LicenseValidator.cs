// Stand-in for the licence server that validates licence keys. No licence server can be had, so
// this stand-in refuses every key and knows of no installed licence.
using System;
using System.Collections.Generic;
using UniversalAutomation;

namespace Licensing
{
    public class LicenseValidator
    {
        public IEnumerable<License> GetInstalledLicenses()
        {
            return Array.Empty<License>();
        }

        public License Validate(string key)
        {
            throw new InvalidOperationException("The licence server refused the key: no licence server can be reached.");
        }
    }
}
