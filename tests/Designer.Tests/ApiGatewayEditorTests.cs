/*
 * Checks that the API gateway editor saves a controller's settings apart from a station's settings
 * in the same project. A station config is saved first through the project manager. One editor,
 * set to Station1 and PLC1, then saves new controller settings. A second editor with the same
 * setup reads them back, and the station's entry is checked to be unchanged.
 */
using System.IO;
using Designer.Modules.Communication;
using Designer.Modules.Project;
using Xunit;

namespace Designer.Tests
{
    public class ApiGatewayEditorTests : IDisposable
    {
        /// <summary>
        /// The folder is made with the controller name PLC1, and Dispose deletes it with all its
        /// contents.
        /// </summary>
        private readonly string _folder = UiHelpers.CreateProjectFolder("PLC1");

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void ControllerSettingsSaveAndLoadBackApartFromTheStation() => UiHelpers.OnUiThread(() =>
        {
            var manager = new ProjectManager(_folder);
            manager.SaveApiGatewayConfig("Station1", new ApiGatewayConfig { RestListenUrl = "http://station:8080/" });

            using (var editor = new ApiGatewayEditor())
            {
                editor.SetProjectManager(manager);
                editor.SetScadaName("Station1");
                editor.SetControllerName("PLC1");
                editor.LoadFromProject();
                editor.SetConfig(new ApiGatewayConfig
                {
                    RestEnabled = true,
                    RestListenUrl = " http://plc1:9000/ ",
                    RestApiKey = "secret",
                    WebSocketEnabled = true,
                    WebSocketPath = ""
                });
                Assert.True(editor.SaveToProject());
            }

            using var reopened = new ApiGatewayEditor();
            reopened.SetProjectManager(manager);
            reopened.SetScadaName("Station1");
            reopened.SetControllerName("PLC1");
            reopened.LoadFromProject();
            var loaded = reopened.GetConfig();
            Assert.True(loaded.RestEnabled);
            // The spaces around the URL set on the first editor are expected to be gone once it is
            // loaded back.
            Assert.Equal("http://plc1:9000/", loaded.RestListenUrl);
            Assert.Equal("secret", loaded.RestApiKey);
            // An empty WebSocket path is expected to load back as "/ws".
            Assert.Equal("/ws", loaded.WebSocketPath);
            Assert.False(reopened.IsModified);

            var station = manager.GetApiGatewayConfig("Station1");
            // The station still has its own URL and RestEnabled is still false, so saving the
            // controller left the station's config unchanged.
            Assert.Equal("http://station:8080/", station.RestListenUrl);
            Assert.False(station.RestEnabled);
        });
    }
}
