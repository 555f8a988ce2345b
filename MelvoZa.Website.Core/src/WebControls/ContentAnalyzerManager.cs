/*
 * Handles folder content analyzer requests. Each handler reads its inputs from the form through
 * PageHelper, calls ContentAnalyzerManagement with the current user's token, and puts the returned
 * status code in result["result"]. Add and change build an EDoc2FolderAnalyzer from folderId,
 * title, name and settings; change also sets the analyzer id.
 */
using MelvoZa.Document;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
	public class ContentAnalyzerManager : RichClientControl
	{
		protected void GetContentAnalyzerList(Dictionary<string, object> result)
		{
			int nFolderId = PageHelper.GetFormValue("folderId", 0);
			if (nFolderId == 0)
			{
				// A folderId of 0, which is also what the missing-field default gives, returns
				// code 7 without calling the service.
				result["result"] = 7;
				return;
			}
			List<EDoc2FolderAnalyzer> list;
			int nResult = WebsiteUtility.Instance.ContentAnalyzerManagement.GetFolderAnalyzerByFolderId(WebsiteUtility.CurrentUserToken, nFolderId, out list);
			if (nResult == EDoc2WebsiteErrorCode.PASS)
			{
				// contentAnalyzerList is added only on PASS, so readers must check result before
				// using it.
				result["contentAnalyzerList"] = list;
			}
			result["result"] = nResult;
		}

		protected void AddContentAnalyzer(Dictionary<string, object> result)
		{
			int nFolderId = PageHelper.GetFormValue("folderId", 0);
			string strTitle = PageHelper.GetFormValue("title", "");
			string strName = PageHelper.GetFormValue("name", "");
			string settings = PageHelper.GetFormValue("settings", "");
			EDoc2FolderAnalyzer lFolderAyalyzwe = new EDoc2FolderAnalyzer();
			lFolderAyalyzwe.FolderId = nFolderId;
			lFolderAyalyzwe.Title = strTitle;
			lFolderAyalyzwe.Name = strName;
			lFolderAyalyzwe.Settings = settings;
			int nResult = WebsiteUtility.Instance.ContentAnalyzerManagement.InsertFolderAnalyzerByAnalyzerId(WebsiteUtility.CurrentUserToken, lFolderAyalyzwe);
			if (nResult == EDoc2WebsiteErrorCode.PASS)
			{
				// The new id is read from the same object that was passed to the insert call, and
				// only when that call reports PASS.
				result["analyzerId"] = lFolderAyalyzwe.Id;
			}
			result["result"] = nResult;
		}

		protected void DeleteContentAnalyzer(Dictionary<string, object> result)
		{
			// A missing analyzerId becomes 0 and is passed to the service as is.
			int analyzerId = PageHelper.GetFormValue("analyzerId", 0);
			int nResult = WebsiteUtility.Instance.ContentAnalyzerManagement.DeleteFolderAnalyzerByAnalyzerId(WebsiteUtility.CurrentUserToken, analyzerId);
			result["result"] = nResult;
		}

		protected void ChangeContentAnalyzer(Dictionary<string, object> result)
		{
			int nFolderId = PageHelper.GetFormValue("folderId", 0);
			string strTitle = PageHelper.GetFormValue("title", "");
			string strName = PageHelper.GetFormValue("name", "");
			// A missing analyzerId gives 0, which is sent on as the id of the analyzer to change.
			int nAnalyzerId = PageHelper.GetFormValue("analyzerId", 0);
			string settings = PageHelper.GetFormValue("settings", "");

			EDoc2FolderAnalyzer lFolderAyalyzwe = new EDoc2FolderAnalyzer();
			lFolderAyalyzwe.FolderId = nFolderId;
			lFolderAyalyzwe.Title = strTitle;
			lFolderAyalyzwe.Name = strName;
			lFolderAyalyzwe.Id = nAnalyzerId;
			lFolderAyalyzwe.Settings = settings;
			int nResult = WebsiteUtility.Instance.ContentAnalyzerManagement.ChangeFolderAnalyzerByAnalyzerId(WebsiteUtility.CurrentUserToken, lFolderAyalyzwe);
			result["result"] = nResult;
		}
	}
}
