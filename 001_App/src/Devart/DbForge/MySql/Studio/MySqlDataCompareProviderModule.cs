/*
 * Declares a MySQL provider module under a fixed GUID that adds nothing beyond its base class.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.DbForge.MySql.Studio
{
    [Module("B593D99D-094E-4BFE-BE32-A52744872D82", true, Feature = "Provider")]
    [Guid("B593D99D-094E-4BFE-BE32-A52744872D82")]
    public sealed class MySqlDataCompareProviderModule : MySqlProviderModule
    {
        public MySqlDataCompareProviderModule()
        {
        }
    }
}
