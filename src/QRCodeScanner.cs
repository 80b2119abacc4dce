using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grabs camera frames and tries a ZXing decode at most every EACH_SCAN_TIME seconds. It stops
/// after the first successful result.
/// </summary>
public class QRCodeScanner : MonoBehaviourExtend
{
	private const float EACH_SCAN_TIME = 0.1f;
	/// <summary>
	/// For 0.5 s after Play, frames are ignored while the camera starts. The image is prepared at
	/// 0.5 s and the texture is assigned from 0.6 s.
	/// </summary>
	private const float WEBCAM_DELAY_TIME = 0.5f;
	
	[SerializeField] private RawImage image;
	private WebCamTexture webCam;
	private BasicDelegateV<string> callback;
	private BasicDelegateV<string> errorCallback;
	
	private bool isDecoding;
	private bool imageInit;
	private float updateTime;
	private float delayTime;

	void OnEnable()
	{
		isDecoding = false;
		imageInit = false;
		if (image)
		{
			image.texture = null;
		}
	}

	protected override void OnDestroy()
	{
		StopDecode();
	}

	void OnDisable()
	{
		StopDecode();
	}
	
	void Update()
	{
		if (isDecoding)
		{
			try
			{
				delayTime += Time.deltaTime;
				if (delayTime < WEBCAM_DELAY_TIME)
				{
					return;
				}
				
				if (!imageInit)
				{
					InitImage();
				}
				
				//wait to change webcam paused to false
				if (delayTime < 0.6)
				{
					//can't set image.texture = webcam in this frame, crash in next frame
					return;
				}
				
				//give value by update, so texture will be assigned even after the webcam restart
				if (image.texture == null && imageInit)
				{
					Debug.Log("webCam: assign");
					image.texture = webCam;
				}
				
				//The actual update time
				updateTime += Time.deltaTime;
				if (updateTime < EACH_SCAN_TIME)
				{
					return;
				}
				
				// A pixel read is attempted only on a new camera frame. Until one arrives,
				// updateTime keeps growing, so the read happens on the first new frame.
				if (!webCam.isPlaying || !webCam.didUpdateThisFrame)
				{
					return;
				}
				
				updateTime = 0;
				Color32[] pixels = webCam.GetPixels32();	//note ios may return only black and transparent pixels!
				// A short buffer means the camera size is not yet valid. For example, 640x480
				// needs at least 307200 pixels.
				if (webCam.height * webCam.width > pixels.Length)
				{
					Debug.Log("GetPixel32 Error. H = " + webCam.height + " W = " + webCam.width + " L = " + pixels.Length);
					return;
				}
				
				Debug.Log("GetPixel32 OK. H = " + webCam.height + " W = " + webCam.width + " L = " + pixels.Length);
				if (webCam.width > 0 && webCam.height > 0)
				{
					ZXing.Result result = QRCodeHelper.Decode(pixels, webCam.width, webCam.height);	//Seems indeed time-consuming
					if (result != null)
					{
						// OnFinish stops decoding and clears webCam before the callback runs.
						OnFinish(result.Text);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
	
	private void InitImage()
	{
		if (image == null || webCam == null)
		{
			return;
		}
		
		//the pixelated problem depends on NonPowerOfTwo setting, which is supported only on ES2, so cannot fix it
		WebCamTextureHelper.AdjustImage(image, webCam);
		imageInit = true;
	}
		
	public void StartDecode()
	{
		StartCoroutine(DecodeCoroutine());
	}

	/// <summary>
	/// Camera permission is requested first. If it is denied, OnError reports it and no camera
	/// starts.
	/// </summary>
	private IEnumerator DecodeCoroutine()
	{
		AsyncOperation req = Application.RequestUserAuthorization(UserAuthorization.WebCam);
	    yield return req;
	    if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
	    {
	        OnError("无法使用相机！\n请在iphone的“设置-隐私-相机”中允许访问相机");
	        yield break;
	    }
		
		// An old camera from an earlier scan is stopped, and the image state is reset before a new
		// one is made.
		if (webCam != null)
		{
			webCam.Stop();
			webCam = null;

			Debug.Log("webCame: force release");
			
			OnEnable();		//simulates program start
		}
		
		
		if (webCam == null)
		{
			OnEnable();		//image state is reset for the new camera
			webCam = new WebCamTexture();
		}		
		
		isDecoding = true;
		
		webCam.Play();
		Debug.Log("webCame: Play");
		// Both timers are reset so the warm-up delay starts again from zero.
		delayTime = 0;
		updateTime = 0;
	}

	private void OnFinish(string text)
	{
		StopDecode();
		if (callback != null)
		{
			callback(text);
		}
	}

	private void OnError(string text)
	{
		StopDecode();
		if (errorCallback != null)
		{
			errorCallback(text);
		}
	}

	/// <summary>
	/// This is safe to call repeatedly. OnDisable, OnDestroy, OnFinish and OnError all route here.
	/// </summary>
	public void StopDecode()
	{
		Debug.Log("webCam: stop");
		if (webCam != null)
		{
			webCam.Stop();
		}
		isDecoding = false;
		webCam = null;
	}

	public void SetFinishDecodeCallBack(BasicDelegateV<string> callback)
	{
		this.callback = callback;
	}

	public void SetErrorCallBack(BasicDelegateV<string> callback)
	{
		this.errorCallback = callback;
	}
}
