/*
 * Checks that ConfigHelper returns null for a new document, and that two settings objects of
 * different types saved on the same ProjectInformation each read back with every field intact. The
 * two objects are saved inside one transaction and read back after it ends.
 */
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using BGYCommon;
using Models;
using Xunit;

namespace galnoria.Tests
{
    public class ConfigHelperTests
    {
        [Fact]
        public void GetConfig_NothingStored_IsNull()
        {
            Document doc = new Document();

            // On a new document, GetConfig returns null for both types rather than a
            // default-filled instance.
            Assert.Null(ConfigHelper.GetConfig<Model_ArrangeRebarStorageData>(doc.ProjectInformation));
            Assert.Null(ConfigHelper.GetConfig<CreateSpecialShapedPostPouringBeltSetting>(doc.ProjectInformation));
        }

        [Fact]
        public void SetConfig_BothDialogsSettings_ComeBackAfterASaveOnProjectInformation()
        {
            Document doc = new Document();
            Model_ArrangeRebarStorageData rebar = new Model_ArrangeRebarStorageData
            {
                ListBoxSelectedItem = "端支座筋",
                ReinforcingBarss = new ObservableCollection<string> { "C8@200", "C10@150" },
                DataGridItemSource_DZZJ = new ObservableCollection<Model_ArrangeRebar>
                {
                    new Model_ArrangeRebar { IsCheck = true, ReinforcingBars = "C8@200", ExtendedLength = "1200", ExtendDirection = "右(上)" },
                    new Model_ArrangeRebar { ReinforcingBars = "C10@150", ExtendedLength = "900", ExtendDirection = "左(下)" },
                },
            };
            CreateSpecialShapedPostPouringBeltSetting belt = new CreateSpecialShapedPostPouringBeltSetting
            {
                Prefix = "BY_S",
                TQD = "C35",
                KSDJ = "P8",
                JZFS = "泵送",
                IsHJD = false,
                IsZF1 = true,
            };

            // Both SetConfig calls sit between one TransStart/TransEnd pair, and every GetConfig
            // call comes after TransEnd.
            SysTransaction.TransStart(doc, "保存数据");
            ConfigHelper.SetConfig(doc.ProjectInformation, rebar);
            // The second type is saved on the same ProjectInformation as the first. Both
            // read-backs below pass, so saving the belt settings leaves the rebar settings in
            // place.
            ConfigHelper.SetConfig(doc.ProjectInformation, belt);
            SysTransaction.TransEnd();

            Model_ArrangeRebarStorageData rebarBack = ConfigHelper.GetConfig<Model_ArrangeRebarStorageData>(doc.ProjectInformation);
            Assert.Equal("端支座筋", rebarBack.ListBoxSelectedItem);
            // Assert.Equal on the two collections compares them item by item in order, so the
            // read-back list must hold "C8@200" then "C10@150".
            Assert.Equal(rebar.ReinforcingBarss, rebarBack.ReinforcingBarss);
            // Assert.Collection requires exactly two rows, in saved order. The second row never
            // set IsCheck, so it must come back as false.
            Assert.Collection(rebarBack.DataGridItemSource_DZZJ,
                row => Assert.Equal((true, "C8@200", "1200", "右(上)"), (row.IsCheck, row.ReinforcingBars, row.ExtendedLength, row.ExtendDirection)),
                row => Assert.Equal((false, "C10@150", "900", "左(下)"), (row.IsCheck, row.ReinforcingBars, row.ExtendedLength, row.ExtendDirection)));

            CreateSpecialShapedPostPouringBeltSetting beltBack = ConfigHelper.GetConfig<CreateSpecialShapedPostPouringBeltSetting>(doc.ProjectInformation);
            // Comparing six-field tuples checks every belt property in one assertion, including
            // IsHJD, which is false.
            Assert.Equal((belt.Prefix, belt.TQD, belt.KSDJ, belt.JZFS, belt.IsHJD, belt.IsZF1),
                (beltBack.Prefix, beltBack.TQD, beltBack.KSDJ, beltBack.JZFS, beltBack.IsHJD, beltBack.IsZF1));
        }
    }
}
