/*
 * Installed and available package queries matching IPackageManagerWrapper's, plus ClearCache to
 * drop whatever results the implementation holds.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IPackagesCache
    {
        Task<IEnumerable<IPackage>> GetInstalledPackagesAsync(CancellationToken token);

        Task<IEnumerable<IPackage>> GetAvailablePackagesAsync(CancellationToken token);

        void ClearCache();
    }
}
