/*
 * Builds metadata report data for a web page. It starts at the folder with id 1, walks the folder
 * tree depth-first, collects rows for files and folders, and writes lists and counts into a
 * dictionary the caller supplies. GetFldMetaTypesAndValues collects one row per item and attached
 * meta type, then counts file rows and folder rows for every meta type defined in the system.
 * GetFldCreatorAndTime collects the creator and creation time of each item instead.
 * GetSingleFileFolderMetaData reads the posted folderId and IsFolder values and lists one item's
 * meta types with their attribute names and values. The recursive helpers add to the list they
 * receive and return that same list, while GetMetaTypeHelper caches meta type lookups by id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MelvoZa.MetaData;
using MelvoZa.Document;
using MelvoZa.Website;
using MelvoZa.Website.WebControls;
using MelvoZa.Website.Utils;
using MelvoZa;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Page control whose public methods each fill a Dictionary&lt;string, object&gt; with report
    /// data; the GetMetaType field and the _recursiveNum counter are kept on the instance, so they
    /// carry over between calls on the same control.
    /// </summary>
    public class RptMetaData : RichClientControl
    {
        /// <summary>
        /// 获取所有文件元数据
        /// </summary>
        /// <param name="result"></param>
        public void GetFldMetaTypesAndValues(Dictionary<string, object> result)
        {
            // This local shadows the instance field of the same name, so only the root folder's
            // files and the root folder use this cache; GetChildrenDirMatata uses the field and
            // GetFileMetDataInCurDir creates its own.
            var GetMetaType = new GetMetaTypeHelper();
            // Gets one row per pair of item and meta type: an item with no meta types adds no row,
            // and an item with two types adds two rows.
            List<_FolderFileMetaDataViewModel> alldirviewmode = new List<_FolderFileMetaDataViewModel>();

            var isUploadMetaData = PageHelper.GetFormValue("isUploadMetaData");
            if (!string.IsNullOrEmpty(isUploadMetaData)) { var IsUploadMetaData = isUploadMetaData == "1" ? true : false; }

            IEDoc2Folder eDoc2Folder = null;
            // When no folder comes back, the walk is skipped, the tally below reports zero for
            // every type, and this status becomes result["nResult"].
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, 1, out eDoc2Folder);
            if (eDoc2Folder != null)
            {

                List<IEDoc2MetaObjType> edoc2MetaObjTypeList = new List<IEDoc2MetaObjType>();
                List<IEDoc2File> filelist = new List<IEDoc2File>();
                // Only the root's direct files are read here; files in subfolders are added
                // through GetChildrenDirMatata and GetFileMetDataInCurDir.
                WebsiteUtility.Instance.DocumentManagement.GetChildFileList(WebsiteUtility.CurrentUserToken, eDoc2Folder.FolderId, out filelist);

                if (filelist != null && filelist.Count > 0)
                {
                    // Resolves the creators of the whole file list in one batch call keyed by user
                    // id, instead of one lookup per file.
                    var creators = OrgServiceFactory.UserService.GetBasicInfos(
                        filelist.Select(x => x.FileCreateOperator).ToList());

                    foreach (var file in filelist)
                    {
                        // Fills the list passed by ref with this file's meta types; the same list
                        // variable is reused for every file and later for the root folder.
                        WebsiteUtility.Instance.EDoc2FileManagement.GetMetaTypesAndValues(file.FileId, ref edoc2MetaObjTypeList);
                        // nResult still holds the status of GetFolderById at this point, so file
                        // rows are added only when the root lookup returned 0.
                        if (nResult == 0)
                        {
                            List<Dictionary<string, object>> metatypes = new List<Dictionary<string, object>>();
                            foreach (var edoc2MetaObjtype in edoc2MetaObjTypeList)
                            {

                                List<IEDoc2MetaValue> hackpnObjTypeValues = edoc2MetaObjtype.EDoc2MetaValueList;
                                List<Dictionary<string, object>> metaValueData = new List<Dictionary<string, object>>();
                                foreach (var val in hackpnObjTypeValues)
                                {
                                    Dictionary<string, object> backData = new Dictionary<string, object>();
                                    backData["attrId"] = val.AttrId;
                                    backData["attrPath"] = val.AttrPath;
                                    backData["attrValue"] = val.AttrValue;
                                    backData["objId"] = val.ObjId;
                                    backData["objType"] = val.ObjType;
                                    metaValueData.Add(backData);
                                }
                                //filename add
                                WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var folderpath);

                                //add creator
                                var creatorName = "";
                                // A creator id that the batch lookup did not return leaves the
                                // name empty instead of failing.
                                if (creators.TryGetValue(file.FileCreateOperator, out var basicInfo))
                                {
                                    creatorName = basicInfo.Name;
                                }
                                    
                                // metaTypeName goes through the cache, so each distinct TypeId
                                // costs at most one service call; CreateTime is turned into a
                                // short date string in the current culture.
                                alldirviewmode.Add(new _FolderFileMetaDataViewModel() { foldername = file.FileName, folderpath = folderpath, metaType = edoc2MetaObjtype.TypeId, metaTypeName = GetMetaType.GetMetaTypeById(edoc2MetaObjtype.TypeId).TypeName, ObjType = edoc2MetaObjtype.ObjType, IsFolder = false, FolderCreator = creatorName, CreateTime = file.FileCreateTime.ToShortDateString(), folderId = file.FileId });


                            }
                        }
                    }
                }

                //跟文件夹的文件夹信息
                var isPrevInherit2 = false;
                // Reads the meta types attached to the root folder itself into the same list
                // variable; this status replaces nResult, so it is the value reported when the
                // root exists.
                nResult = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(eDoc2Folder.FolderId, 4, ref edoc2MetaObjTypeList, false, ref isPrevInherit2);
                if (nResult == 0)
                {
                    List<Dictionary<string, object>> metatypesfolder2 = new List<Dictionary<string, object>>();
                    foreach (var RootFolderMetaType in edoc2MetaObjTypeList)
                    {

                        List<IEDoc2MetaValue> hackpnObjTypeValues = RootFolderMetaType.EDoc2MetaValueList;
                        List<Dictionary<string, object>> metaValueData = new List<Dictionary<string, object>>();
                        foreach (var val in hackpnObjTypeValues)
                        {
                            Dictionary<string, object> backData = new Dictionary<string, object>();
                            backData["attrId"] = val.AttrId;
                            backData["attrPath"] = val.AttrPath;
                            backData["attrValue"] = val.AttrValue;
                            backData["objId"] = val.ObjId;
                            backData["objType"] = val.ObjType;
                            metaValueData.Add(backData);
                        }
                        WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(eDoc2Folder.FolderPath, out var folderpath);

                        // Folder rows take the creator name straight from the folder object, while
                        // file rows need the batch user lookup.
                        alldirviewmode.Add(new _FolderFileMetaDataViewModel() { foldername = eDoc2Folder.FolderName, folderpath = folderpath, metaType = RootFolderMetaType.TypeId, metaTypeName = GetMetaType.GetMetaTypeById(RootFolderMetaType.TypeId).TypeName, ObjType = RootFolderMetaType.ObjType, IsFolder = true, CreateTime = eDoc2Folder.FolderCreateTime.ToShortDateString(), FolderCreator = eDoc2Folder.FolderCreateOperatorName, folderId = eDoc2Folder.FolderId });
                    }
                }

                //children folder
                alldirviewmode = GetChildrenDirMatata(eDoc2Folder.FolderId, eDoc2Folder.FolderName, alldirviewmode);
            }

            List<RptMetaDataFolderFileMetaDataNumViewModel> returnviewmodle = new List<RptMetaDataFolderFileMetaDataNumViewModel>();
            List<IEDoc2MetaType> allmetatypelist = new List<IEDoc2MetaType>();
            // The tally covers every meta type defined in the system, not only the ones found in
            // the walk, so unused types still appear with zero counts.
            WebsiteUtility.Instance.MetaDataManagement.GetAllMetaType(WebsiteUtility.CurrentUserToken, ref allmetatypelist);
            foreach (IEDoc2MetaType metatype in allmetatypelist)
            {
                RptMetaDataFolderFileMetaDataNumViewModel viewmodel = new RptMetaDataFolderFileMetaDataNumViewModel() { FileNum = 0, FolderNum = 0, MetaDataType = metatype.TypeName, MetaType = metatype.TypeId };
                // Example: if a type has the rows {folder A, file B, file C}, this loop gives
                // FolderNum 1 and FileNum 2, and rows of other types are ignored; the work grows
                // with types times rows.
                foreach (var dir in alldirviewmode)
                {
                    if (metatype.TypeId == dir.metaType && dir.IsFolder == true)
                        viewmodel.FolderNum++;
                    else if (metatype.TypeId == dir.metaType && dir.IsFolder == false)
                        viewmodel.FileNum++;
                }
                returnviewmodle.Add(viewmodel);
            }

            // These key strings make up the returned payload; renaming one changes what the caller
            // receives.
            result["MataDataTimeFplder"] = returnviewmodle;
            result["Matadataallinfo"] = alldirviewmode;

            result["MataDataTimeFplderTotalCount"] = returnviewmodle.Count();
            result["MatadataallinfoTotalCount"] = alldirviewmode.Count();
            result["nResult"] = nResult;
            // This list is empty only when GetAllMetaType returned no types, since one count entry
            // is added for each type no matter what the walk found.
            if (returnviewmodle.Count == 0)
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
            GetMetaType = null;
        }

        /// <summary>
        /// 获取文件创建人与时间
        /// </summary>
        /// <param name="result"></param>
        public void GetFldCreatorAndTime(Dictionary<string, object> result)
        {

            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            var objType = Context.Request.Form["objType"];
            if (!String.IsNullOrEmpty(objType))
            {
                var ObjType = Convert.ToInt32(objType);
            }
            // Gets one row per file and per folder, not per meta type, holding the creator and the
            // creation time as a DateTime.
            List<_FolderFileCreatorTimeViewModel> alldirviewmode = new List<_FolderFileCreatorTimeViewModel>();
            var isUploadMetaData = Context.Request.Form["isUploadMetaData"];

            if (!String.IsNullOrEmpty(isUploadMetaData)) { var IsUploadMetaData = isUploadMetaData == "1" ? true : false; }

            IEDoc2Folder eDoc2Folder = null;
            // Uses the same root as GetFldMetaTypesAndValues; when no folder comes back, the list
            // stays empty and the zero-count message is set.
            int nResult = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, 1, out eDoc2Folder);
            if (eDoc2Folder != null)
            {

                List<IEDoc2File> filelist = new List<IEDoc2File>();
                WebsiteUtility.Instance.DocumentManagement.GetChildFileList(WebsiteUtility.CurrentUserToken, eDoc2Folder.FolderId, out filelist);

                if (filelist != null && filelist.Count > 0)
                {
                    var creators = OrgServiceFactory.UserService.GetBasicInfos(
                        filelist.Select(x => x.FileCreateOperator).ToList());

                    foreach (var file in filelist)
                    {
                        WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var folderpath);
                        var creatorName = "";
                        if (creators.TryGetValue(file.FileCreateOperator, out var basicInfo))
                        {
                            creatorName = basicInfo.Name;
                        }
                        
                        // Only the root's files are added here and the root folder gets no row of
                        // its own, whereas its descendant folders do in
                        // GetChildrenDirCreateAndTime.
                        alldirviewmode.Add(new _FolderFileCreatorTimeViewModel() { CreateTime = file.FileCreateTime, CreatorName =  creatorName, Foldername = file.FileName, Folderpath = folderpath, IsFolder = false, FolderId = file.FileId });
                    }
                }

                //children folder
               
                alldirviewmode = GetChildrenDirCreateAndTime(eDoc2Folder.FolderId, eDoc2Folder.FolderName, alldirviewmode);
            }

            result["resultModel"] = alldirviewmode;
            result["totalCount"] = alldirviewmode.Count();
            // This is the status of the root GetFolderById only; statuses from the recursive walk
            // are not reported.
            result["nResult"] = nResult;
            if (alldirviewmode.Count == 0)
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
        }

        /// <summary>
        /// Lists the meta types of one item chosen by the posted folderId, which holds a file id
        /// when IsFolder is false, along with each type's attribute names and values.
        /// </summary>
        public void GetSingleFileFolderMetaData(Dictionary<string, object> result)
        {
            var folderId = Convert.ToInt32(Context.Request.Form["folderId"]);
            // Without an IsFolder form key the method returns and leaves result untouched, so the
            // caller gets no resultModel or totalCount.
            if (Context.Request.Form.Keys.Cast<String>().FirstOrDefault(x => x == "IsFolder") == null)
            {
                return;
            }
            // Convert.ToBoolean accepts "true" or "false" in any letter case; other text such as
            // "1" throws a FormatException.
            var isfolder = Convert.ToBoolean(Context.Request.Form["IsFolder"]);
            var iOstypeAndValueList = new List<IEDoc2MetaObjType>();
            var isPrevInherit2 = false;
            // Only the folder call sets isPrevInherit2; for files it stays false, and the value is
            // copied into every entry.
            if (isfolder)
                WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(folderId, 4, ref iOstypeAndValueList, false, ref isPrevInherit2);
            else
                WebsiteUtility.Instance.EDoc2FileManagement.GetMetaTypesAndValues(folderId, ref iOstypeAndValueList);




            // Gets one entry per meta type attached to the item.
            var allinfolist = new List<_SingleFolderOrFileMetaDetails>();



            foreach (var metatype in iOstypeAndValueList)
            {
                // These stored values are matched to the attribute definitions below by AttrId;
                // TypeName comes through the instance-field cache.
                var edoc2MetaValueList = metatype.EDoc2MetaValueList;
                List<Dictionary<string, object>> metaValueData = new List<Dictionary<string, object>>();
                //get attr info
                List<IEDoc2MetaAttr> metaattrlist = new List<IEDoc2MetaAttr>();
                // Fetches every attribute defined for the type, so attributes with no stored value
                // still appear; their AttrValue is null, and when several values share an AttrId
                // the first one is used.
                WebsiteUtility.Instance.MetaDataManagement.GetAllMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, metatype.TypeId, out metaattrlist);

                //创建viewmodel
                allinfolist.Add(new _SingleFolderOrFileMetaDetails()
                {
                    TypeName = GetMetaType.GetMetaTypeById(metatype.TypeId).TypeName,
                    AttrList = metaattrlist.Select(x => new _SingleAttr()
                    {
                        AttrName = x.AttrName,
                        AttrValue = edoc2MetaValueList.FirstOrDefault(y => y.AttrId == x.AttrId)?.AttrValue,
                    }).ToList(),
                    IsFolder = isfolder,
                    isPrevInherit = isPrevInherit2,
                    FolderId = folderId

                });

                // Rebuilds attrNamelist for every entry collected so far on each pass; the end
                // result is the same as one pass after the loop, because AttrList does not change.
                allinfolist.ForEach(x => x.SetAttrNameListByAttrNameList(x.AttrList.Select(y => y.AttrName).ToList()).ToList());
            }

            // totalCount is the number of meta types on the item, not the number of attributes.
            result["resultModel"] = allinfolist;
            result["totalCount"] = allinfolist.Count();
        }

        /// <summary>
        /// Walks depth-first below folderId: for each child folder it adds the folder's files, then
        /// the folder's own row, then all of its descendants. Example: root→A→B gives A's files, A,
        /// B's files, B. rootFolderName is passed down unchanged.
        /// </summary>
        List<_FolderFileCreatorTimeViewModel> GetChildrenDirCreateAndTime(int folderId, string rootFolderName, List<_FolderFileCreatorTimeViewModel> viewnodels)
        {
            List<IEDoc2Folder> allnode;
            // A nonzero status stops the walk at this level and returns the list unchanged.
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out allnode);
            List<IEDoc2MetaObjType> iOstypeAndValueList = new List<IEDoc2MetaObjType>();
            if (nResult == 0)
            {

                foreach (var node in allnode)
                {
                    List<IEDoc2File> filelist = new List<IEDoc2File>();
                    WebsiteUtility.Instance.DocumentManagement.GetChildFileList(WebsiteUtility.CurrentUserToken, node.FolderId, out filelist);

                    if (filelist != null && filelist.Count > 0)
                    {
                        var creators = OrgServiceFactory.UserService.GetBasicInfos(
                            filelist.Select(x => x.FileCreateOperator).ToList());

                        foreach (var file in filelist)
                        {
                            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var folderpath);
                            var creatorName = "";
                            if (creators.TryGetValue(file.FileCreateOperator, out var basicInfo))
                            {
                                creatorName = basicInfo.Name;
                            }
                            viewnodels.Add(new _FolderFileCreatorTimeViewModel() { CreateTime = file.FileCreateTime, CreatorName = creatorName, Foldername = file.FileName, Folderpath = folderpath, IsFolder = false, FolderId = file.FileId });
                        }
                    }

                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(node.FolderPath, out var curDirPath);
                    //获取当前文件夹和这个文件夹下的文件的信息
                    if (nResult == 0)
                    {

                        // nResult is the status of the parent's child-list call, which is already
                        // 0 here, so every child folder gets a row.
                        viewnodels.Add(new _FolderFileCreatorTimeViewModel() { Folderpath = curDirPath, Foldername = node.FolderName, IsFolder = true, CreateTime = node.FolderCreateTime, CreatorName = node.FolderCreateOperatorName, FolderId = node.FolderId });

                    }
                    var NextFolderId = node.FolderId;
                    // The recursion is as deep as the folders are nested, with one stack frame per
                    // level.
                    viewnodels = GetChildrenDirCreateAndTime(NextFolderId, rootFolderName, viewnodels);
                }
            }
            return viewnodels;

        }

        /// <summary>
        /// Goes up by one on every GetChildrenDirMatata call; nothing in this class resets it, so
        /// it counts calls across every walk this instance makes.
        /// </summary>
        public int _recursiveNum { get; set; }
        /// <summary>
        /// Walks depth-first like GetChildrenDirCreateAndTime but produces meta type rows: for each
        /// child folder, the rows of its files, then the folder's own rows, then its descendants'
        /// rows.
        /// </summary>
        List<_FolderFileMetaDataViewModel> GetChildrenDirMatata(int folderId, string rootFolderName, List<_FolderFileMetaDataViewModel> viewnodels)
        {
            _recursiveNum += 1;
            List<IEDoc2Folder> allnode;
            // nResult starts as the status of the child-list call and is overwritten for each
            // child below.
            var nResult = WebsiteUtility.Instance.DocumentManagement.GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out allnode);
            List<IEDoc2MetaObjType> iOstypeAndValueList = new List<IEDoc2MetaObjType>();
            if (nResult == 0)
            {
                foreach (var node in allnode)
                {
                    // Each child gets a new list, which goes to GetFileMetDataInCurDir; the list
                    // that comes back is then passed to the folder metadata call.
                    iOstypeAndValueList = new List<IEDoc2MetaObjType>();

                    // For the first child this passes the child-list status, and for later
                    // children the folder-metadata status of the previous child; file rows are
                    // added only when that value is 0.
                    iOstypeAndValueList = GetFileMetDataInCurDir(viewnodels, nResult, node.FolderId, iOstypeAndValueList);

                    //获取当前文件夹元数据
                    var isPrevInherit2 = false;
                    // Folder rows get the folder's own creator name and its creation time as a
                    // short date.
                    nResult = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(node.FolderId, 4, ref iOstypeAndValueList, false, ref isPrevInherit2);
                    if (nResult == 0)
                    {
                        foreach (var RootFolderMetaType in iOstypeAndValueList)
                        {

                            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(node.FolderPath, out var folderpath);

                            viewnodels.Add(new _FolderFileMetaDataViewModel() { folderpath = folderpath, foldername = node.FolderName, metaType = RootFolderMetaType.TypeId, metaTypeName = GetMetaType.GetMetaTypeById(RootFolderMetaType.TypeId).TypeName, ObjType = RootFolderMetaType.ObjType, IsFolder = true, CreateTime = node.FolderCreateTime.ToShortDateString(), FolderCreator = node.FolderCreateOperatorName, folderId = node.FolderId });
                        }
                    }

                    //获取当前文件夹和这个文件夹下的文件的信息

                    var NextFolderId = node.FolderId;
                    // viewnodels is one list instance throughout, so the recursion adds to it in
                    // place and also returns it.
                    viewnodels = GetChildrenDirMatata(NextFolderId, rootFolderName, viewnodels);
                }
            }
            return viewnodels;
        }

        /// <summary>
        /// Adds one row per pair of file and meta type for the files directly in folderId. It
        /// returns the list filled by ref during the last file's lookup, or the list passed in when
        /// the folder has no files.
        /// </summary>
        List<IEDoc2MetaObjType> GetFileMetDataInCurDir(List<_FolderFileMetaDataViewModel> viewnodels, int nResult, int folderId, List<IEDoc2MetaObjType> edoc2MetaObjTypeList)
        {
            // A new cache is made on each call, so meta type names are cached only within one
            // folder's files.
            GetMetaTypeHelper GetMetaType = new GetMetaTypeHelper();
            //获取当前文件夹下的文件元数据
            List<IEDoc2File> filelist = new List<IEDoc2File>();
            WebsiteUtility.Instance.DocumentManagement.GetChildFileList(WebsiteUtility.CurrentUserToken, folderId, out filelist);
            if (filelist != null && filelist.Count > 0)
            {
                var creators = OrgServiceFactory.UserService.GetBasicInfos(
                    filelist.Select(x => x.FileCreateOperator).ToList());

                foreach (var file in filelist)
                {
                    // The same list is passed by ref for every file, and the rows below are built
                    // from whatever it holds after each call.
                    WebsiteUtility.Instance.EDoc2FileManagement.GetMetaTypesAndValues(file.FileId, ref edoc2MetaObjTypeList);
                    // nResult comes from the caller; when it is nonzero, the files are still read
                    // but no rows are added.
                    if (nResult == 0)
                    {
                        List<Dictionary<string, object>> metatypes = new List<Dictionary<string, object>>();
                        foreach (var edoc2MetaObjtype in edoc2MetaObjTypeList)
                        {

                            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var folderpath);

                            var creatorName = "";
                            if (creators.TryGetValue(file.FileCreateOperator, out var basicInfo))
                            {
                                creatorName = basicInfo.Name;
                            }

                            viewnodels.Add(new _FolderFileMetaDataViewModel() { foldername = file.FileName, folderpath = folderpath, metaType = edoc2MetaObjtype.TypeId, metaTypeName = GetMetaType.GetMetaTypeById(edoc2MetaObjtype.TypeId).TypeName, ObjType = edoc2MetaObjtype.ObjType, IsFolder = false, CreateTime = file.FileCreateTime.ToShortDateString(), FolderCreator = creatorName, folderId = file.FileId });
                        }
                    }
                }
            }
            return edoc2MetaObjTypeList;
        }


        /// <summary>
        /// Cache kept for the life of the control, used by GetChildrenDirMatata and
        /// GetSingleFileFolderMetaData.
        /// </summary>
        GetMetaTypeHelper GetMetaType = new GetMetaTypeHelper();
        /// <summary>
        /// Stores meta type lookups by their TypeId string, within one helper instance.
        /// </summary>
        class GetMetaTypeHelper
        {
            Dictionary<string, IEDoc2MetaType> MetaTypeDic;
            public GetMetaTypeHelper()
            {
                MetaTypeDic = new Dictionary<string, IEDoc2MetaType>();
            }
            public IEDoc2MetaType GetMetaTypeById(string MetaTypeId)
            {
                // Example: two rows with TypeId "t1" cause one service call, and the second one is
                // answered from the dictionary.
                if (MetaTypeDic.ContainsKey(MetaTypeId))
                    return MetaTypeDic[MetaTypeId];
                IEDoc2MetaType NewMetaType;
                WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, MetaTypeId, out NewMetaType);
                // Stores whatever the service returned under the id, so later calls return that
                // same object.
                MetaTypeDic.Add(MetaTypeId, NewMetaType);
                return NewMetaType;
            }

        }

        /// <summary>
        /// Returns the folder the service gives for the id and discards the status code.
        /// </summary>
        IEDoc2Folder GetFolderById(int FolderId)
        {
            IEDoc2Folder NewFolder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, FolderId, out NewFolder);
            return NewFolder;
        }



    }

    /// <summary>
    /// Holds an empty dictionary of attribute types keyed by int; only the constructor is defined.
    /// </summary>
    public class GetMetaAttrTypeHelper
    {
        Dictionary<int, IEDoc2MetaAttrType> MetaAttrTypeDic;
        public GetMetaAttrTypeHelper()
        {
            MetaAttrTypeDic = new Dictionary<int, IEDoc2MetaAttrType>();
        }
    }

    /// <summary>
    /// 文件夹表
    /// </summary>
    public class RptmdFolderEntity
    {
        public int FolderId { get; set; }
        public string FolderName { get; set; }

        public int ParentFolderId { get; set; }
        public string ParentFolderName { get; set; }
        public string FolderNamePath { get; set; }

        /// <summary>
        /// Fills this entity from a document folder using two service calls, one for the parent (by
        /// ParentFolderId, to get its name) and one for the name path (from FolderPath); returns
        /// this so calls can be chained.
        /// </summary>
        public RptmdFolderEntity InitFolder(IEDoc2Folder folder)
        {
            MelvoZa.Document.IEDoc2Folder ParentFolder;
            WebsiteUtility.Instance.EDoc2FolderManagement.GetParentFolder(WebsiteUtility.CurrentUserToken, folder.ParentFolderId, out ParentFolder);
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out var folderNamePath);
            this.FolderId = folder.FolderId;
            this.FolderName = folder.FolderName;

            this.ParentFolderId = folder.ParentFolderId;
            this.ParentFolderName = ParentFolder.FolderName;

            this.FolderNamePath = folderNamePath;
            return this;
        }

        /// <summary>
        /// Fills this entity from a folder info object without any service calls, copying Path
        /// straight into the name path.
        /// </summary>
        public RptmdFolderEntity InitFolder(EDoc2FolderInfo folder)
        {
            this.FolderId = folder.Id;
            this.FolderName = folder.Name;

            this.ParentFolderId = folder.ParentFolderId;
            this.ParentFolderName = folder.ParentFolderName;

            this.FolderNamePath = folder.Path; 
            return this;
        }
    }

    /// <summary>
    /// One row per pair of item and meta type; for files, folderId holds the file id and foldername
    /// the file name, and IsFolder tells the two kinds apart.
    /// </summary>
    public class _FolderFileMetaDataViewModel
    {
        public int folderId { get; set; }
        public string folderpath { get; set; }
        public string foldername { get; set; }
        public string metaTypeName { get; set; }

        public string metaType { get; set; }
        public int ObjType { get; set; }
        public bool IsFolder { get; set; }
        //create info
        public string FolderCreator { get; set; }
        /// <summary>
        /// Short date string, formatted in the current culture when the row was built.
        /// </summary>
        public string CreateTime { get; set; }
    }
    /// <summary>
    /// One row per file or folder, keeping the creation time as a DateTime instead of text.
    /// </summary>
    public class _FolderFileCreatorTimeViewModel
    {
        public string Folderpath { get; set; }
        public string Foldername { get; set; }

        public DateTime CreateTime { get; set; }
        public string CreatorName { get; set; }
        public bool IsFolder { get; set; }
        public int FolderId { get; set; }
    }
    /// <summary>
    /// Details of one meta type on one item; attrNamelist is set by SetAttrNameListByAttrNameList.
    /// </summary>
    public class _SingleFolderOrFileMetaDetails
    {
        public bool IsFolder { get; set; }
        public bool isPrevInherit { get; set; }
        public string TypeName { get; set; }
        public List<_SingleAttr> AttrList { get; set; }
        public int FolderId { get; set; }

        public string attrNamelist;

        /// <summary>
        /// Puts a comma after every name, including the last: ["A","B"] gives "A,B,", and an empty
        /// list gives an empty string.
        /// </summary>
        public string SetAttrNameListByAttrNameList(List<string> namelist)
        {
            var sb = new StringBuilder();
            namelist.ForEach(x => { sb.Append(x + ","); });
            attrNamelist = sb.ToString();
            return attrNamelist;
        }
    }
    /// <summary>
    /// One attribute name and its stored value, which is null when no value is stored.
    /// </summary>
    public class _SingleAttr
    {
        public string AttrName;
        public string AttrValue;
    }



    /// <summary>
    /// One entry per defined meta type; FileNum and FolderNum count rows, and since there is one
    /// row per item and type, each item counts at most once per type.
    /// </summary>
    public class RptMetaDataFolderFileMetaDataNumViewModel
    {
        public string MetaDataType { get; set; }
        public int FileNum { get; set; }
        public int FolderNum { get; set; }
        public string MetaType { get; set; }
    }

}
