/*
 * Generates and stores front-end assets for the web client: CSS for menu and right-side-panel
 * icons, and JavaScript files describing the context menu. MenuCss and RightCss read configuration
 * through Instance.SystemManagement and build stylesheets in memory, returned with a text/css
 * content type. SaveMenuJsonData and SaveCustomcss instead write text sent by the caller into
 * files under the web root, creating the target folder first. All paths are built from
 * AppEnvironment.WebRootPath plus StaticDir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelvoZa.Api.Document;
using MelvoZa.Website;
using static MelvoZa.Website.WebsiteUtility;
using Microsoft.AspNetCore.Http;
using MelvoZa.Dto;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Controllers
{
	public class CustomCccController : BaseController
	{
		private string StaticDir = "";

		/// <summary>
		/// The attribute marks this method as obsolete and names MenuCss as its replacement. The
		/// writer opens custom.css in append mode, so each call adds the message and a blank line
		/// after the existing content rather than replacing it.
		/// </summary>
		[Obsolete("已过期，暂定使用，用MenuCss方法代替")]
		public string SaveCustomcss(string message)
		{
			var appdir = AppEnvironment.WebRootPath;
			appdir = System.IO.Path.Combine(appdir, StaticDir, "Content", "styles");
			if (!System.IO.Directory.Exists(appdir)) System.IO.Directory.CreateDirectory(appdir);

			var fn = System.IO.Path.Combine(appdir, "custom.css");
			System.IO.StreamWriter stream = new System.IO.StreamWriter(fn, true);    //创建一个stream写入流
			stream.WriteLine(message);    //写入给定内容
			stream.WriteLine();
			stream.Close();   //关闭文件
			return "";
		}

		public string SaveMenuJsonData(string message)
		{
			var appdir = AppEnvironment.WebRootPath;
			appdir = System.IO.Path.Combine(appdir, StaticDir, "scripts", "app", "doc", "contextmenu");
			if (!System.IO.Directory.Exists(appdir)) System.IO.Directory.CreateDirectory(appdir);
			// The message must contain at least one "$$". The text before it becomes menuinfo.js
			// and the text after it becomes menusort.js. Any text after a second "$$" is ignored.
			var arr = message.Split("$$");
			var fn = System.IO.Path.Combine(appdir, "menuinfo.js");
			string logstr = "菜单重新生成,文件名：" + fn;
			// The regeneration is logged under the current user's token before either file is
			// written.
			Instance.DocumentManagement.BackgroundOperationLogAddorDelete(CurrentUserToken, "DmsMenuConfigDataEntity", logstr, "Add");
			// Unlike SaveCustomcss, this overwrites menuinfo.js.
			System.IO.StreamWriter stream = new System.IO.StreamWriter(fn, false);    //创建一个stream写入流
			stream.WriteLine(arr[0]);    //写入给定内容
			stream.Close();   //关闭文件

			fn = System.IO.Path.Combine(appdir, "menusort.js");
			System.IO.File.WriteAllText(fn, arr[1]);
			return "";
		}

		public ContentResult MenuCss()
		{
			Instance.SystemManagement.GetAllMenuConfigList(CurrentUserToken, out List<IMenuConfig> menuList);

			// Grouping by Icon means several menu entries that share an icon produce only one pair
			// of CSS rules.
			var list = from item in menuList
				group item by item.Icon
				into gt
				select gt;
			StringBuilder sb = new StringBuilder();
			foreach (var conCfg in list)
			{
				// Groups whose icon is null are skipped, so no rule is emitted for menus without
				// an icon.
				if (conCfg != null && conCfg.Key != null)
				{
					var key = conCfg.Key;
					var iconName = key?.Replace(".png", "");
					var iconImg = WebsiteUtility.CombinePath("icon-toolbar", key);
					// For example, "save.png" gives the class icon-save and the hover image
					// "save-hover.png". Replace affects every dot, not just the last one.
					var iconHoverImg = WebsiteUtility.CombinePath("icon-toolbar", key?.Replace(".", "-hover."));
					string iconCss = "button .icon-" + iconName + " { background: url('" + iconImg + "') no-repeat center center; background-size: 28px;} \r\n " +
					                 "button:hover .icon-" + iconName + ", button.active .icon-" + iconName + " {background: url('" + iconHoverImg + "') no-repeat center center;background-size: 28px;}";
					sb.Append(iconCss + "\r\n");
				}
			}
			return Content(sb.ToString(), "text/css");
		}

		public ContentResult RightCss()
		{
			var webTokenService = Instance.SystemManagement.GetRightSidePanelList(out List<EDoc2RightSidePanel> list, out int total);

			StringBuilder sb = new StringBuilder();
			// The panel CSS is built only when the call returns 0. Any other value produces an
			// empty stylesheet.
			if (webTokenService == 0)
			{
				for (var i = 0; i < list.Count; i++)
				{
					// System panels are skipped here. Each remaining panel's name becomes its CSS
					// class, with a 32px icon and a hover image named the same way as in MenuCss.
					if (!list[i].IsSystem)
					{
						var iconImg = list[i].Icon;
						var className = list[i].RightSidePanelName;
						var hoverImg = iconImg?.Replace(".", "-hover.");
						var iconImgStr = WebsiteUtility.CombinePath("icon-rightpanel", iconImg);
						var hoverImgStr = WebsiteUtility.CombinePath("icon-rightpanel", hoverImg);
						string iconCss = "." + className + " span{display: inline-block;width: 32px;height: 32px;position: relative;top: 0px;" +
						                 "background: url('" + iconImgStr + "') no-repeat ; background-size: 32px 32px;} \r\n " +
						                 "." + className + " span:hover{background: url('" + hoverImgStr + "') no-repeat ; background-size: 32px 32px;}";
						sb.Append(iconCss + "\r\n");
					}
				}
			}
			return Content(sb.ToString(), "text/css");
		}
	}
}
