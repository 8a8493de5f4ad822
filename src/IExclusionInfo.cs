/*
 * Keeps path and company/product match rules, each flagged as include or exclude; ShouldExclude
 * tests a source item against them, and SaveMatchStrings writes them out as text.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.IO;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IExclusionInfo
    {
		void AddPathMatch(string pathToMatch, bool exclude);

        void AddCompanyProductMatch(CompanyProduct companyProductToClude, bool exclude);
 
        void ClearMatches();

        void LoadDefaultMatches();
         
        bool ShouldExclude(ISourceItem sourceItem);

        void SaveMatchStrings(TextWriter writer);
    }
}
