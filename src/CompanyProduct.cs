/*
 * CompanyProduct is a plain pair of company and product pattern strings. CompanyProductMatch
 * compiles that pair into two regular expressions and uses them to test source items. An item
 * matches only when its path ends in ".dll" and the assembly company and product read through the
 * file system accessor both match. Any failure while reading or matching counts as no match, and
 * ExportString gives the pair back as "company, product".
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Text.RegularExpressions;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class CompanyProduct
    {
        public string CompanyName { get; }

        public string Product { get; }

        public CompanyProduct(string companyName, string product)
        {
            CompanyName = companyName;
            Product = product;
        }
    }

    public class CompanyProductMatch : CompanyProduct, IMatch
    {
        public Regex CompanyNameRegex { get; }

        public Regex ProductRegex { get; }

        public CompanyProductMatch(CompanyProduct companyProduct) : base(companyProduct.CompanyName, companyProduct.Product)
        {
            // No RegexOptions are given, so both patterns are case-sensitive and may match
            // anywhere in the value, and an invalid pattern throws here while the match is being
            // built.
            CompanyNameRegex = new Regex(CompanyName);
            ProductRegex = new Regex(Product);
        }

        public bool IsMatch(ISourceItem sourceItem, IFileSystemAccessor fileSystemAccessor)
        {
            var file = sourceItem.AbsolutePath;
            var fileExtension = NiLongPath.GetExtension(file);
            bool result;

            // The extension is compared ignoring case, so ".DLL" also qualifies; a null extension
            // fails the "== true" test and the item is not matched.
            if (fileExtension?.OrdinalEquals(".dll", true) == true)
            {
                try
                {
                    fileSystemAccessor.GetAssemblyInfo(file, out var company, out var product);
                    // Both patterns must hit: with company pattern "Microsoft", a company value
                    // "Microsoft Corporation" passes, but the item still fails unless the product
                    // pattern also matches.
                    result = CompanyNameRegex.IsMatch(company) && ProductRegex.IsMatch(product);
                }
                catch
                {
                    // We expect some exceptions on file processing.
                    result = false;
                }
            }
            else
            {
                return false;
            }

            return result;
        }

        public string ExportString => $"{ CompanyName }, { Product }";
    }
}
