using System;
using System.IO;
using PeltaLix.Engine;
using Xunit;

namespace PeltaLix.Tests
{
    /// <summary>
    /// Every test goes through the one registry that RegistryUtil opens, so they all stay in this
    /// class, whose tests xunit runs one at a time.
    /// </summary>
    public class RegistryUtilTests : IDisposable
    {
        static RegistryUtilTests()
        {
            // Mono looks the variable up at its first registry call; a fresh folder per run keeps
            // the machine's own settings from being read or changed.
            var dir = Path.Combine(Path.GetTempPath(), "peltalix-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);
        }

        /// <summary>
        /// Removes what a test saved, so the next one starts without the settings root.
        /// </summary>
        public void Dispose()
        {
            try
            {
                RegistryUtil.Clean();
            }
            catch (ArgumentException)
            {
                // The test saved nothing.
            }
        }

        [Fact]
        public void SavedValuesLoadBackAsFlags()
        {
            RegistryUtil.Save("Debugging", true);
            RegistryUtil.Save("RedirectOutput", 0);
            RegistryUtil.Save("Text", "True");

            Assert.True(RegistryUtil.Load("Debugging"));
            Assert.False(RegistryUtil.Load("RedirectOutput"));
            Assert.True(RegistryUtil.Load("Text"));
        }

        [Fact]
        public void ComponentIsEnabledUntilSavedOff()
        {
            Assert.True(RegistryUtil.LoadComponentFlag(7));

            RegistryUtil.SaveComponentFlag(7, false);
            Assert.False(RegistryUtil.LoadComponentFlag(7));

            RegistryUtil.SaveComponentFlag(7, true);
            Assert.True(RegistryUtil.LoadComponentFlag(7));
        }

        [Fact]
        public void CleanRestoresEveryDefault()
        {
            RegistryUtil.Save("Debugging", true);
            RegistryUtil.SaveComponentFlag(3, false);

            RegistryUtil.Clean();

            Assert.False(RegistryUtil.Load("Debugging"));
            Assert.True(RegistryUtil.LoadComponentFlag(3));
        }

        [Fact]
        public void NeverSavedNameAndMissingRootLoadFalse()
        {
            Assert.False(RegistryUtil.Load("Debugging"));

            RegistryUtil.Save("RedirectOutput", true);
            Assert.False(RegistryUtil.Load("Debugging"));
        }

        [Fact]
        public void TextThatIsNotABooleanThrowsOnLoad()
        {
            RegistryUtil.Save("Debugging", "yes");

            Assert.Throws<FormatException>(() => RegistryUtil.Load("Debugging"));
        }

        [Fact]
        public void TurningOneComponentOffLeavesAnotherEnabled()
        {
            RegistryUtil.SaveComponentFlag(1, false);

            Assert.False(RegistryUtil.LoadComponentFlag(1));
            Assert.True(RegistryUtil.LoadComponentFlag(2));
        }

        [Fact]
        public void CleanWithNothingSavedThrows()
        {
            Assert.Throws<ArgumentException>(() => RegistryUtil.Clean());
        }
    }
}
