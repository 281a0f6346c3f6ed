using Common.Models.UI;
using Common.Models.UI.Commponent;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using ZalvaTec.Manager;
using ZalvaTec.Models;

namespace ZalvaTec.Tests
{
    /// <summary>
    /// The managers' rules that run without WPF: reboot days, activation refusal, the project
    /// file's encryption and the pad UI clones. One collection, since they share the singletons.
    /// </summary>
    [Collection("managers")]
    public class ManagerTests
    {
        [Fact]
        public void IsCanReboot_OnlyOnASetDay()
        {
            // Each test sets Config itself, because the singleton keeps whatever an earlier test
            // left there.
            ConfigManager.Instance.Config = new ConfigModel { Monday = true };

            Assert.True(ConfigManager.Instance.IsCanReboot("Monday"));
            Assert.False(ConfigManager.Instance.IsCanReboot("Tuesday"));
        }

        [Fact]
        public void LocalActive_RefusesAnEmptySerial()
        {
            ActiveManager.ActiveStateType? told = null;
            ActiveManager.Instance.OnActiveResponse += (state, sn) => told = state;

            Assert.False(ActiveManager.Instance.LocalActive(""));

            Assert.Equal(ActiveManager.ActiveStateType.NotActive, ActiveManager.Instance.ActiveState);
            // told must already be set when LocalActive returns, so the event has to be raised
            // synchronously.
            Assert.Equal(ActiveManager.ActiveStateType.NotActive, told);
        }

        [Fact]
        public void ProjectFileAes_GivesBackTheText()
        {
            // Non-ASCII text and a space check that the round trip keeps every character, not just
            // ASCII.
            string json = "{\"Name\":\"展厅 项目\",\"Content\":\"%1POWR 1\"}";

            byte[] data = ProjectManager.Instance.EncryptStringToBytes_Aes(json);

            Assert.NotEqual(json, System.Text.Encoding.UTF8.GetString(data));
            Assert.Equal(json, ProjectManager.Instance.DecryptStringFromBytes_Aes(data));
        }

        private static ObservableCollection<UISubSectionModel> DefaultSubSections()
        {
            // A fresh ConfigModel makes InitUI build the default layout, whose second main section
            // supplies the subsections.
            ConfigManager.Instance.Config = new ConfigModel();
            return UIManager.Instance.InitUI().MainSectionList[1].SubSectionList;
        }

        [Fact]
        public void CloneSubSection_GivesTheCloneNewComponentUUIDs()
        {
            var list = DefaultSubSections();
            UISubSectionModel source = list[0];
            var sourceUUIDs = source.ComponentList.Cast<UIComponentBaseModel>().Select(c => c.UUID).ToList();

            // The clone is expected at index 1, right after the single source.
            UIManager.Instance.CloneSubSectionModel(list, source);

            UISubSectionModel clone = list[1];
            Assert.NotEqual(source.UUID, clone.UUID);
            // Cloning must leave the source's component UUIDs as they were.
            Assert.Equal(sourceUUIDs, source.ComponentList.Cast<UIComponentBaseModel>().Select(c => c.UUID));
            Assert.Equal(sourceUUIDs.Count, clone.ComponentList.Count);
            // The clone's components come back as JObjects, so their UUIDs are read by key; no
            // UUID may be shared with the source.
            Assert.Empty(clone.ComponentList.Cast<JObject>().Select(c => (string)c["UUID"]).Intersect(sourceUUIDs));
        }

        [Fact]
        public void CloneSubView_GivesItsChildrenNewUUIDs()
        {
            var list = DefaultSubSections()[0].ComponentList;
            var child = (UIComponentTitleButtonModel)list[0];
            var subView = new UIComponentSubViewButtonModel { UUID = "sub", Type = UIComponentBaseModel.UIComponentType.SubView };
            subView.ComponentList.Add(child);

            UIManager.Instance.CloneComponentModel(list, subView);

            var clone = (UIComponentSubViewButtonModel)list.Last();
            Assert.NotEqual("sub", clone.UUID);
            // A nested child gets a new UUID too, not only the SubView itself.
            Assert.NotEqual(child.UUID, (string)((JObject)clone.ComponentList[0])["UUID"]);
        }
    }
}
