/*
 * String keys for package control-file fields, shared as constants so every writer and reader
 * spells them the same way. Names without a prefix are standard Debian-style control fields, while
 * the XB- prefix marks custom fields carried into the binary package's control data.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class PackageAttributeKey
    {
        public const string Name = "Package";
        public const string Version = "Version";
        public const string DisplayVersion = "XB-DisplayVersion";
        public const string Architecture = "Architecture";
        public const string Maintainer = "Maintainer";
        public const string Homepage = "Homepage";
        public const string UserVisible = "XB-UserVisible";
        public const string Section = "Section";
        public const string Description = "Description";
        public const string ReleaseNotes = "XB-ReleaseNotes";
        public const string BuiltUsing = "Built-Using";
        public const string DisplayName = "XB-DisplayName";
        public const string Plugin = "XB-Plugin";
        public const string Runtime = "XB-VisibleForRuntimeDeployment";
        public const string StoreProduct = "XB-StoreProduct";
    }
}
