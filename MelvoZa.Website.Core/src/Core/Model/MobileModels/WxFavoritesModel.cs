/*
 * Favorites view model holding the favorite entities, the items built for display, and the folder
 * being viewed.
 */
using System.Collections.Generic;
using MelvoZa.Favor;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    public class WxFavoritesModel
    {
        private List<IFavoriteEntity> _mapNodes;
        private List<ItemsModel> _itemModel;
        private ItemsModel _currentFolder;
        public List<IFavoriteEntity> MapNodes
        {
            // Created on first read, so adding nodes needs no prior setup.
            get { return _mapNodes ?? (_mapNodes = new List<IFavoriteEntity>()); }
            set { this._mapNodes = value; }
        }

        public List<ItemsModel> ItemModel
        {
            get { return _itemModel ?? (_itemModel = new List<ItemsModel>()); }
            set { this._itemModel = value; }
        }

        /// <summary>
        /// Unlike the two lists, CurrentFolder has no default and stays null until it is set.
        /// </summary>
        public ItemsModel CurrentFolder
        {
            get { return _currentFolder; }
            set { _currentFolder = value; }
        }
    }
}
