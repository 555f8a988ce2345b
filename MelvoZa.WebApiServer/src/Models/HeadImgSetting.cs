/*
 * Static settings for user head images. The base path and size are filled lazily into static
 * fields, and HeadImgTimestampPath140 builds the current user's _140.jpg path from the base path.
 */
using System;
using System.IO;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Website;

namespace MelvoZa.WebApiServer.Models
{
    public class HeadImgSetting
    {
        private static string _headPath = string.Empty;
        private static int _headImgSize = 0;


        public static string HeadPath {
            get {
                // The cache only holds once WebRootPath is non-empty. An empty value is read again
                // on every get.
                if (String.IsNullOrEmpty(_headPath)) {
                    _headPath = MelvoZa.Website.WebsiteUtility.WebRootPath;
                }
                return _headPath;
            }
        }


        public static int HeadImgSize {
            get {
                if (_headImgSize <= 0) {
                    _headImgSize = 1024;
                }
                return _headImgSize;
            }
        }


        public static string HeadImgTimestampPath140 {
            get {
                var user = WebsiteUtility.CurrentUser;
                // The ticks query changes on every read, so the URL differs each time. If the
                // account's file is missing, the default image path is returned with no query.
                var uphoto = String.Format("{0}{1}_140.jpg?v={2}", HeadPath, user.Account, DateTime.Now.Ticks);

                if (!System.IO.File.Exists(String.Format("{0}{1}_140.jpg", HeadPath, user.Account))) {
                    uphoto = String.Format("{0}{1}_140.jpg", HeadPath, "default");
                }
                return uphoto;
            }
        }

    }
}
