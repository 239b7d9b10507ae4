/*
 * Checks how DBPresentation turns raw media names into full paths under the Aquarium folder, and
 * when it sets the static DolphinSettings.NeedMoreMediaDownloads flag. Each test clears the flag,
 * sets a raw name and reads back the resolved path and the flag.
 */
using System.IO;
using Imaging.SQL;
using Xunit;

namespace Imaging.SQL.Tests
{
    [Collection("Dolphin")]
    public class MediaPathTests
    {
        [Fact]
        public void BareNamesResolveAgainstTheAquariumFolder()
        {
            // Both files exist, so resolving "still" finds them and the flag stays false. The
            // expected paths assume StandIn.Aquarium is the Aquarium folder under StandIn.Working.
            File.WriteAllText(Path.Combine(StandIn.Aquarium, "still.daj"), "");
            File.WriteAllText(Path.Combine(StandIn.Aquarium, "still.jpg"), "");
            DolphinSettings.NeedMoreMediaDownloads = false;

            DBPresentation pres = new DBPresentation();
            pres.ImageFileRaw = "still";
            Assert.Equal(StandIn.Working + "\\Aquarium\\still.daj", pres.ImageFile);
            // ThumbFile was never assigned; it follows from ImageFileRaw, with .jpg in place of
            // the image extension.
            Assert.Equal(StandIn.Working + "\\Aquarium\\still.jpg", pres.ThumbFile);
            Assert.False(DolphinSettings.NeedMoreMediaDownloads);

            pres.MovieFileRaw = "clip.mp4";
            Assert.Equal(StandIn.Working + "\\Aquarium\\clip.mp4", pres.MovieFile);
            Assert.True(DolphinSettings.NeedMoreMediaDownloads);
        }

        [Fact]
        public void PathsAndExternalMediaAreNotChecked()
        {
            DolphinSettings.NeedMoreMediaDownloads = false;
            DBPresentation pres = new DBPresentation();
            pres.IsExternal = true;
            pres.MovieFileRaw = "gone";
            // A bare movie name gets the .daq extension; the file is missing, but external media
            // is not checked, so the flag stays false.
            Assert.Equal(StandIn.Working + "\\Aquarium\\gone.daq", pres.MovieFile);
            pres.ThumbFileRaw = "c:\\media\\t.jpg";
            Assert.Equal("c:\\media\\t.jpg", pres.ThumbFile);
            Assert.False(DolphinSettings.NeedMoreMediaDownloads);
        }
    }
}
