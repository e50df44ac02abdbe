/*
 * Writes a configuration file that declares the licence request section, opens it with
 * ConfigurationManager and checks the section's product list. Open takes raw section XML and
 * places it after the declarations, so each test supplies only its own section body.
 */
using System;
using System.Configuration;
using System.IO;
using SelleZo.Sequence.Toolkit.Configuration;
using Xunit;

namespace SelleZo.Tests
{
    public class ToolkitConfigurationTests
    {
        static System.Configuration.Configuration Open(string sections)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
                + "<section name=\"LicenseRequestGeneratorConfig\" type=\"SelleZo.Sequence.Toolkit.Configuration.LicenseRequestGeneratorConfig, SelleZo.Sequence.Toolkit.Configuration\" />"
                + "</configSections>" + sections + "</configuration>");
            var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            // The file map makes ConfigurationManager read the given file instead of the test
            // runner's own configuration.
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        [Fact]
        public void LicenseRequestSectionListsTheConfiguredProducts()
        {
            var config = Open("<LicenseRequestGeneratorConfig>"
                + "<Product ProductGUID=\"6f9619ff-8b86-d011-b42d-00c04fc964ff\" ProductName=\"Studio\" />"
                + "<Product ProductGUID=\"1b4e28ba-2fa1-11d2-883f-0016d3cca427\" ProductName=\"Runtime\" />"
                + "</LicenseRequestGeneratorConfig>");
            var section = (LicenseRequestGeneratorConfig)config.GetSection("LicenseRequestGeneratorConfig");

            // Products keep document order: index 1 is the second Product element, and index 0's
            // GUID attribute must parse to the same Guid.
            Assert.Equal(2, section.Products.Count);
            Assert.Equal("Runtime", section.Products[1].ProductName);
            Assert.Equal(new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), section.Products[0].ProductGUID);
        }
    }
}
