/*
 * Carries the progress and result of an asset bundle download pass: counts, the catalogs involved
 * and the wrapped per-file download state.
 */
using System.Collections.Generic;
using JalveVia;


public class AssetBundleDownloadStateData : DataObject
{
    public int retryTimes
    {
        // Zero when no per-file state is wrapped.
        get { return statData != null ? statData.fileData.retryCount : 0; }
    }

    public AssetBundleDownloadOverState state = AssetBundleDownloadOverState.ONE_BUNDLE_FINISH;
    public string errorMsg = string.Empty;
    public int totalCount = 0;//总数
    public int finishedCount = 0;//完成个数
    public int finishDownloadCount = 0;//完成下载
    public string curFinishDownloadMark = string.Empty;//此次完成下载其中一个文件的下载标记
    public List<string> catalogs = new List<string>();
    public DownloadStateData statData = null;

    public AssetBundleDownloadStateData(DownloadStateData fild)
    {
        statData = fild;
    }
}
