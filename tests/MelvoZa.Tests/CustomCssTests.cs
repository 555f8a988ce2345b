using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The custom styles and menus (CustomCcc): the right panels' icon styles and the saved context-menu scripts.
    /// </summary>
    [Collection("server")]
    public class CustomCssTests
    {
        private readonly ServerFixture server;

        public CustomCssTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task RightPanelStylesNameEachAddedPanelAndMenuDataIsSavedAsScripts()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string panel = "panel" + Guid.NewGuid().ToString("N");
            await server.WebCoreAsync("WebClient", "SetRightSidePanel", token, ("type", "doc"), ("TextZhcn", "p"), ("TextEn", "p"), ("sort", "1"), ("icon", "star.png"), ("command", "x"), ("classname", panel), ("ContentType", "1"));

            string css = await server.Client.GetStringAsync("/CustomCcc/RightCss");
            Assert.Contains($".{panel} span{{", css);
            Assert.Contains("/external/icon-rightpanel/star-hover.png", css);

            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "message", "var menuinfo = 1;$$var menusort = 2;" } });
            await server.Client.PostAsync("/CustomCcc/SaveMenuJsonData?token=" + token, form);
            string folder = Path.Combine(server.ServerFolder, "wwwroot", "scripts", "app", "doc", "contextmenu");
            Assert.Equal("var menuinfo = 1;", File.ReadAllText(Path.Combine(folder, "menuinfo.js")).Trim());
            Assert.Equal("var menusort = 2;", File.ReadAllText(Path.Combine(folder, "menusort.js")));
        }
    }
}
