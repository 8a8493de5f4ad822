/*
 * A Feed subtype for a package installer that adds a description and a flag for including
 * certificates. The constructor sets the default output directory to "PackageInstallers". Both
 * setters go through SetProperty, so a change raises notification and validation.
 */
using System.Collections.Generic;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class PackageInstaller : Feed, IPackageInstaller
    {
        private string _description;
        private bool _includeCertificates;

        public PackageInstaller(string name, ISolution solution, IPropertyValidator propertyValidator, IEqualityComparer<IProduct> productComparer) 
                : base(name, solution, propertyValidator, productComparer)
        {

            // Runs after the base constructor, so this default replaces any output directory the
            // base set.
            OutputDirectory = "PackageInstallers";
        
            RegisterValidationRules();
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        
        public bool IncludeCertificates
        {
            get { return _includeCertificates; }
            set { SetProperty(ref _includeCertificates, value); }
        }

        private void RegisterValidationRules()
        {
        }
    }
}
