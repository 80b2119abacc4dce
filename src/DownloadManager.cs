/*
 * Queues file downloads, runs up to ten at a time, reports progress and state to each request's
 * callback, and places the results under a content folder. Download only queues a request. Each
 * Update reports rising progress for active downloads and starts queued ones, pausing for a Wi-Fi
 * confirmation unless the request skips it. Video targets use a resumable HTTP download on a
 * worker thread, whose completion work is dispatched back through UnityThreadHelper; other files
 * use a WWW coroutine. Active downloads sit in a dictionary keyed by DownloadID, locked because
 * the worker thread adds and removes entries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;
using boomlagoon.JSON;
using System.Security.Cryptography;
using UnityThreading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

//state of download file
public enum DownloadState {
	/// <summary>
	/// A request reports Downloading repeatedly, then UnzipStart for zip URLs or BeforeOverride
	/// otherwise, then End; Error or Canceled can end it instead.
	/// </summary>
	Start,
	Downloading,
	BeforeOverride,
	UnzipStart,
	End,
	Error,
	Canceled,
	AlreadyExisted
}

public class DownloadFileData : LocalDataObject {
	public bool skipAskWifi;
	public string url;
	public string downloadMark; //the unique signal to locate the file
	public string targetPath;
	/// <summary>
	/// Incremented only by RetryDownload; nothing here limits it.
	/// </summary>
	public int retryCount;
	
	/// <summary>
	/// May be null; Call then does nothing.
	/// </summary>
	public DownloadManager.DownloadStateDelegate callback;
	
	public DownloadFileData() {}
	
	public DownloadFileData(string url, string downloadMark, string targetPath, DownloadManager.DownloadStateDelegate callback = null, bool skipAskWifi = false) {
		this.url = url;
		this.downloadMark = downloadMark;
		this.targetPath = targetPath;
		this.callback = callback;
		this.skipAskWifi = skipAskWifi;
	}
	
	public long DownloadID {
		get {
			return GetDataID();
		}
	}

	public void Call (DownloadStateData dat) {
		if (callback == null) return;
		callback(dat);		
	}
}

/// <summary>
/// Passed to callbacks; percent carries a value only with Downloading, and every other state here
/// sends 0.
/// </summary>
public class DownloadStateData : DataObject {
	public DownloadState state;
	public DownloadFileData fileData;
	public float percent;
	public string errorMessage;
	
	public DownloadStateData() {}
	
	public DownloadStateData(DownloadFileData filedata, DownloadState state,float percent = 0, string errorMessage = "") {
		this.fileData = filedata;
		this.state = state;
		this.percent = percent;
		this.errorMessage = errorMessage;
	}
	
	public long DownloadID {
		get { return fileData.DownloadID;}
	}
	
	public string downloadMark {
		get { return fileData.downloadMark;}
	}
}

//A singleton to download,cache content and give the process callback
//once it downloaded the zip file, it would unzip it and replace the content
public class DownloadManager : Singleton<DownloadManager> {
	public delegate void DownloadStateDelegate(DownloadStateData dat);
	
	/// <summary>
	/// Cap on active downloads; each Update starts queued requests only in the free slots.
	/// </summary>
	private const int MAX_DOWNLOADING_FILE = 10;
	
	/// <summary>
	/// Read once when the class is initialized; all download and content folders are built under
	/// it.
	/// </summary>
	private static string DownloadPathPrefix = Application.persistentDataPath;
	public static string PreInstalledStreamingAssetsABRootPath = Application.streamingAssetsPath + "/preinstall";
	
	public static bool ExtractFileFromStreamFolder =  true;
	public static bool UseAppSlicing = false;
	/// <summary>
	/// Checked between reads by the worker-thread download so it stops when set.
	/// </summary>
	public static bool appIsQuit = false;
    // Key == DownloadFileData.DownloadID
	private Dictionary<long, DownloadingFileData> downloadingFileDatas = new Dictionary<long, DownloadingFileData>();
	private List<DownloadFileData> downloadQueue = new List<DownloadFileData>();

    //The absolute path to download the zip file
    private string downloadPath;
    //The absolute path to download, then use it to replace the unziped content
    private string downloadContentPath;
	
	private float curPercent;

	/// <summary>
	/// While true, Update does nothing at all, so neither progress nor new downloads happen; it is
	/// cleared by the Wi-Fi check's callback or by removeVideoDownloadFromQueue.
	/// </summary>
	private bool isWifiConfirming;

	private static RemoteCertificateValidationCallback mj;
	
	private DownloadManager() {		
		downloadPath = DownloadPathPrefix + "/Download/";
		downloadContentPath = DownloadPathPrefix + "/DLC/";
		FileManager.CreateDirectory(downloadPath);
		FileManager.CreateDirectory(downloadContentPath);
		GlobalBehaviour.RegisterUpdateFunc(this, Update);

		UnityThreading.Dispatcher dispatcher = UnityThreadHelper.Dispatcher;	

		RemoteCertificateValidationCallback originalCallback = ServicePointManager.ServerCertificateValidationCallback;

 		if (mj == null)
		{
			// The static delegate is created only when still null; it accepts a server certificate
			// only when SslPolicyErrors is None.
			mj = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
		}
		ServicePointManager.ServerCertificateValidationCallback += mj;
	}
	
    public string GetAbsolutePath(string relativePath)
    {
        // downloadContentPath already ends with '/', so relativePath is appended as is.
        return downloadContentPath + relativePath;
    }
	
	public void SetDownloadPath(string id)
	{
		if(string.IsNullOrEmpty(id))
		{
			downloadPath = DownloadPathPrefix + "/Download/";
			downloadContentPath = DownloadPathPrefix + "/DLC/";	
		}else
		{
			// Per-id folders, e.g. id "42" gives <persistentDataPath>/id42/Download/ and
			// .../id42/DLC/; a null or empty id returns to the shared folders.
			downloadPath = DownloadPathPrefix + "/id" + id + "/Download/";
			downloadContentPath = DownloadPathPrefix + "/id" + id + "/DLC/";
		}
		FileManager.CreateDirectory(downloadPath);
		FileManager.CreateDirectory(downloadContentPath);
		
		Singleton<AssetBundleDownloadHelper>.GetInstance().assetBundleAbsolutePath();
	}
	
	private bool IsDownloading() {
		return GetCurrentDownloadingCount() > 0;
	}
	
	private int GetCurrentDownloadingCount() {
		return downloadingFileDatas.Count;
	}
	
	private void Update (float deltaTime) {
		
		if(isWifiConfirming)
			return;
		
		// Progress is reported only when it rises, so listeners never see it go backwards. A copy is
		// walked: worker threads add entries, and a callback may cancel a download.
		List<DownloadingFileData> downloadings;
		lock (downloadingFileDatas) downloadings = new List<DownloadingFileData>(downloadingFileDatas.Values);
		foreach (DownloadingFileData fileData in downloadings) {
			
			float percent = 0;
			
			// Coroutine downloads read WWW progress. Worker downloads have no WWW and use byte
			// counts: 3,000,000 of 12,000,000 gives 0.25, capped at 1. Until the total size is
			// known, the percent stays 0.
			if (fileData.www != null) {
				percent = fileData.www.progress;
			}
			else if (fileData.totalFileSize > 0) {
				percent = (float)Math.Min (fileData.currentFileSize * 1.0 / fileData.totalFileSize, 1); 
			}
			
			if (percent > fileData.percent) {
				fileData.fileData.Call(new DownloadStateData(fileData.fileData, DownloadState.Downloading, percent));
				fileData.percent = percent;
			}
		}
		
		// E.g. with 7 active downloads, at most 3 queued requests start this frame.
		int addDownloadCount = MAX_DOWNLOADING_FILE - GetCurrentDownloadingCount();
		for (int i=0; i<addDownloadCount; i++) {
			if (downloadQueue.Count > 0) {
				DownloadFileData data = downloadQueue[0];
				// The Wi-Fi check gets a callback that clears the flag. If that ran before
				// CheckWifi returns, the flag is already false and the request starts now.
				// Otherwise the loop stops with the request still first in the queue, and Update
				// waits on later frames.
				if(!data.skipAskWifi)
				{
					
					isWifiConfirming = true;
					Singleton<DownloadNoWifiWarningHelper>.GetInstance().CheckWifi(()=>{isWifiConfirming = false;}, downloadQueue.Count, false, isTargetPathOfVideo(downloadQueue[0].targetPath));
					if(isWifiConfirming)
						break;
				}
				// Removed from the queue before starting, so a request is started once per
				// queuing.
				downloadQueue.RemoveAt(0);
				GlobalBehaviour.GetInstance().StartCoroutine(RealDownload(data));
			}
			else {
				break;
			}
		}
	}
	
	public void removeVideoDownloadFromQueue()
	{
		// Walks backwards because CancelDownload removes entries from the queue, which would shift
		// the indices of items not yet visited.
		for(int index = downloadQueue.Count - 1; index >= 0; index--)
		{
			if(isTargetPathOfVideo(downloadQueue[index].targetPath))
			{
				CancelDownload(downloadQueue[index].DownloadID);
			}
		}
		// Clearing the flag lets Update resume starting downloads next frame.
		isWifiConfirming = false;
	}
	
	public long Download(string url, string targetPath, DownloadStateDelegate callback = null, bool skipAskWifi = false) {
		return Download(url, string.Empty, targetPath, callback, skipAskWifi);
	}
	
	public long Download(string url, string downloadMark, string targetPath, DownloadStateDelegate callback = null, bool skipAskWifi = false) {
		url = BasicFunc.FormatPath(url);
		DownloadFileData data = new DownloadFileData(url, downloadMark, targetPath, callback, skipAskWifi);
		// The id is returned before the request starts, so a caller can pass it to CancelDownload
		// right away.
		long out_downloadID = data.DownloadID;
		Download(data);
		return out_downloadID;
	}
	
	public void CancelDownload (long downloadID) {
		//for loading
		if (downloadingFileDatas.ContainsKey(downloadID)) {
			// The callback hears Canceled first. A WWW download is disposed and nulled, which
			// RealDownload checks after its yield. A worker download is flagged instead and stops
			// at its next read.
			DownloadFileData downloadFileData = downloadingFileDatas [downloadID].fileData;
			downloadFileData.Call(new DownloadStateData(downloadFileData, DownloadState.Canceled));
			if (downloadingFileDatas[downloadID].www != null) {
                downloadingFileDatas[downloadID].www.Dispose();
				downloadingFileDatas[downloadID].www = null;
			}
			else {
				downloadingFileDatas[downloadID].bCancel = true;
			}
			lock (downloadingFileDatas) downloadingFileDatas.Remove(downloadID);
		}
		
		//for queue
		for (int i=0; i<downloadQueue.Count; i++) {
			if (downloadQueue[i].DownloadID == downloadID) {
				DownloadFileData downloadFileData = downloadQueue[i];
				downloadFileData.Call(new DownloadStateData(downloadFileData, DownloadState.Canceled));
				downloadQueue.RemoveAt(i);
				break;
			}
		}
	}
	
	public long Download (DownloadFileData data) {
		// Only queues; Update starts it when a slot is free.
		downloadQueue.Add(data);
		return data.DownloadID;
	}
	
	public long RetryDownload (DownloadFileData data) {
		// Requeues the same object, so its id and callback are kept; the caller decides how many
		// retries to allow.
		downloadQueue.Add(data);
		data.retryCount++;
		return data.DownloadID;
	}
	
    /// <summary>
    /// Runtime record of one active download; the worker thread writes the sizes while Update reads
    /// them, and percent is the last value reported.
    /// </summary>
    private class DownloadingFileData {
        public long currentFileSize;
        public long totalFileSize;
		public bool bCancel;
		public WWW www;
		public float percent;
		public DownloadFileData fileData;
    }
    private void AddDownLoadingFile(DownloadingFileData downloading)
    {
		// Locked because worker-thread downloads add and remove entries while Update copies the
		// values.
		lock (downloadingFileDatas) downloadingFileDatas[downloading.fileData.DownloadID] = downloading;
    }
    private void RemoveDownLoadingFile(DownloadingFileData downloading)
    {
        lock (downloadingFileDatas) downloadingFileDatas.Remove(downloading.fileData.DownloadID);
    }

    private class BP_DOWNLOAD//breakpoint_download
    {
        private DownloadFileData data;
        /// <summary>
        /// Holds one request and, when download is called, hands it to RealDownload_BP on the
        /// singleton.
        /// </summary>
        public BP_DOWNLOAD(DownloadFileData data)
        {
            this.data = data;
        }

        public void download()
        {
            Singleton<DownloadManager>.GetInstance().RealDownload_BP(data);
        }
    }

	private void RealDownload_BP(DownloadFileData fileData)
    {
        Debug.Log(" fileData.url: " + fileData.url);

        UnityThreadHelper.CreateThread(() =>
        {
			// The partial file lives under downloadPath at the target path; keeping its bytes
			// between attempts is what lets a later attempt resume.
			string s = downloadPath + fileData.targetPath;
			DownloadingFileData  downloading= new DownloadingFileData();
			long lStartPos = 0;
			FileStream fs = null;
			Stream ns = null;
			FileManager.CreateDirectory(FileManager.GetDirectory(s));
			
			// OpenOrCreate keeps existing content, so the current length becomes the resume
			// offset.
			fs = new FileStream(s, FileMode.OpenOrCreate, FileAccess.Write);
			long fileLength = fs.Length;
			lStartPos = fileLength;
			
			downloading.currentFileSize = lStartPos;
		
			downloading.fileData = fileData;
			// Registered before any network call, so Update can track it; progress stays 0 until
			// the HEAD size below is known.
			AddDownLoadingFile(downloading);
			
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fileData.url);
				
				request.ServicePoint.ConnectionLimit = 512;
                // A HEAD request reads only the total size from the response's ContentLength.
                request.Method = "HEAD";
                downloading.totalFileSize = request.GetResponse().ContentLength;
				
                // If the partial file already holds the whole size, no bytes are requested. E.g.
                // with 4,000,000 of 10,000,000 held, the range starts at 4,000,000 and 6,000,000
                // bytes remain.
                if (downloading.currentFileSize < downloading.totalFileSize)
                {
                    fs.Seek(fileLength, SeekOrigin.Begin);
                    HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(fileData.url);
                    if (lStartPos > 0) request2.AddRange((int)lStartPos);
					request2.ServicePoint.ConnectionLimit = 512;
					
					ns = request2.GetResponse().GetResponseStream();
					
                    Debug.Log(@"cur pos: " + (int)downloading.currentFileSize + " lStartPos: " + lStartPos + " total : " + (int)downloading.totalFileSize);
                    int bufferCount = 8192;
                    byte[] nbytes = new byte[bufferCount];
                    long leftLength = downloading.totalFileSize - downloading.currentFileSize;
                    while (leftLength > 0)
                    {
						// Cancel or app quit leaves the loop with the partial file kept for a
						// later resume; the finally block closes the streams.
						if (downloading.bCancel || appIsQuit)
						{
	                        RemoveDownLoadingFile(downloading);
							return;
						}
						
                        int nReadSize = ns.Read(nbytes, 0, bufferCount);
                        // A read of zero bytes before the expected size throws, which sends the
                        // request to the outer catch and deletes the partial file.
                        if (nReadSize <= 0) throw new IOException("connection closed before the end of the file");
                        if (nReadSize > 0) fs.Write(nbytes, 0, nReadSize);
                        downloading.currentFileSize += nReadSize;
                        leftLength -= nReadSize;
                    }
                }
				
				downloading.currentFileSize = downloading.totalFileSize;
		
                //Close the stream and file
                if (fs != null)
                {
                    fs.Close();
					fs = null;
                }
                if (ns != null)
                {
                    ns.Close();
					ns = null;
                }
				
				// Completion work is dispatched through UnityThreadHelper, so the callbacks and
				// file moves run there rather than on the worker thread.
				UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    string url = fileData.url;
                    if (IsZipFile(url))
                    {
                        try
                        {
                            // The finished file is renamed to <downloadMark>.zip and unzipped into
                            // a cleared target folder. The zip is deleted, and a non-empty result
                            // string from the unzipper is turned into an error.
                            string zipPath = downloadPath + "/" + fileData.downloadMark + ".zip"; 
                            
                            FileManager.MoveFile(s, zipPath);
                            fileData.Call(new DownloadStateData(fileData, DownloadState.UnzipStart, 0));
                            
                            string unzipPath = downloadContentPath + fileData.targetPath;
                            FileManager.ClearDirectory(unzipPath);
                            string unzipResult = string.Empty;
                            unzipResult = GALVONEXZlibWrapper.GetInstance().UnzipFile(zipPath, unzipPath);
                            FileManager.DeleteFile(zipPath);
                            if (unzipResult != string.Empty)
                            {
                                throw new IOException("[Unzip Error] " + unzipResult);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            fileData.Call(new DownloadStateData(fileData, DownloadState.Error, 0, e.Message));
                            RemoveDownLoadingFile(downloading);
                            // Returning here skips End, so the caller sees only Error for this
                            // request.
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Listeners get BeforeOverride before the existing content file is
                            // replaced by the move.
                            DownloadStateData data2 = new DownloadStateData(fileData, DownloadState.BeforeOverride, 0);
                            fileData.Call(data2);
                           
                            string path = downloadContentPath + "/" + fileData.targetPath;
                            
                            FileManager.MoveFile(s, path);  
							
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            DownloadStateData errorData = new DownloadStateData(fileData, DownloadState.Error, 0, e.Message);
                            fileData.Call(errorData);
                            RemoveDownLoadingFile(downloading);
                            return;
                        }
                        finally
                        {
                        }
                    }
					
                    Debug.LogWarning("bp download successfully");
                    DownloadStateData data = new DownloadStateData(fileData, DownloadState.End, 0);
                    fileData.Call(data);
                    RemoveDownLoadingFile(downloading);
                });
            }
            catch (Exception e)
            {
                // For network and read failures, the partial file is deleted so the next attempt
                // starts from zero, and the callback gets Error with a fixed user-facing message.
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
			
			        if (ns != null)
			        {
			            ns.Close();
			            ns = null;
			        }
					
					FileManager.DeleteFile(s);
					Debug.LogWarning("bp download exception");
			        fileData.Call(new DownloadStateData(fileData, DownloadState.Error, 0,"网络异常,请稍后再试"));
                    Debug.LogError("download error : " + e.ToString() +" url = "+ fileData.url);
                    RemoveDownLoadingFile(downloading);
                });
            }
			finally
			{		
					// Runs on the worker thread on every path, including the cancel return, and
					// closes any stream still open.
					Debug.LogWarning("bp download finally");
			        if (fs != null)
			        {
			            fs.Close();
			            fs = null;
			        }
			        if (ns != null)
			        {
			            ns.Close();
			            ns = null;
			        }
			}


        });
    }
	
	private bool isTargetPathOfVideo(string targetPath)
	{
		// Video targets are recognized by path prefix; they take the resumable path and are the
		// ones removeVideoDownloadFromQueue drops.
		return targetPath.StartsWith("Monitor/VideoHD/") || targetPath.StartsWith("Touch/Videos/");
	}
	
	private IEnumerator RealDownload (DownloadFileData fileData) {
		
		// Video requests hand off to the worker-thread download and end the coroutine.
		if(isTargetPathOfVideo(fileData.targetPath)) {
			Singleton<DownloadManager>.GetInstance().RealDownload_BP(fileData);
			yield break;
		}
		string url = fileData.url;
		WWW www = new WWW(url);
        
		DownloadingFileData downloading = new DownloadingFileData();
		
        downloading.fileData = fileData;
        downloading.www = www;
        AddDownLoadingFile(downloading);

        yield return www;
		
		// A null www here means CancelDownload disposed it during the wait; Canceled was already
		// sent, so the coroutine ends silently.
		if(downloading.www == null)
			yield break;
		    
        if (www.error != null)
        {
            fileData.Call(new DownloadStateData(fileData, DownloadState.Error, 0, www.error));
            Debug.LogError("download error : " + www.error +" url = "+url);
            RemoveDownLoadingFile(downloading);
			www.Dispose();
        }
        else {
		    try {
                // Zip bytes are written to <downloadMark>.zip under downloadPath, unzipped into a
                // cleared target folder, and then deleted; other files replace the content file
                // directly after BeforeOverride.
                if (IsZipFile(url))
                {
                    string zipPath = downloadPath + "/" + fileData.downloadMark + ".zip"; 

                    File.WriteAllBytes(zipPath, www.bytes);
                    fileData.Call(new DownloadStateData(fileData, DownloadState.UnzipStart, 0));
                    
                    string unzipPath = downloadContentPath + fileData.targetPath;
                    FileManager.ClearDirectory(unzipPath);
                    string unzipResult = string.Empty;
                    unzipResult = GALVONEXZlibWrapper.GetInstance().UnzipFile(zipPath, unzipPath);
                    FileManager.DeleteFile(zipPath);
                    if (unzipResult != string.Empty)
                    {
                        throw new IOException("[Unzip Error] " + unzipResult);
                    }
                } else
                {
                    DownloadStateData beforeData = new DownloadStateData(fileData, DownloadState.BeforeOverride, 0);
                    fileData.Call(beforeData);
                    
                    string path = downloadContentPath + "/" + fileData.targetPath;
                    FileManager.CreateFile(path);
                    File.WriteAllBytes(path, www.bytes);
                }
                
                DownloadStateData data = new DownloadStateData(fileData, DownloadState.End, 0);
                fileData.Call(data);
                RemoveDownLoadingFile(downloading);
				www.Dispose();
		    } catch (Exception e) {
			    Debug.LogException(e);
			    DownloadStateData errorData = new DownloadStateData(fileData, DownloadState.Error, 0, e.Message);
			    fileData.Call(errorData);
			    RemoveDownLoadingFile(downloading);
				www.Dispose();
		    } finally {
			}	
		}
		
	}
	
	public bool IsZipFile(string url)
	{
		// A plain suffix test with no dot: "a.zip" matches, but "a.zip?v=1" does not.
		return url.EndsWith("zip");
	}
}
