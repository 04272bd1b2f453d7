/*
 * Takes a screen capture into a texture and builds a shareable image from it, with an icon blended
 * in at a padded offset. The starter coroutine first rescales the icon, the padding and the
 * portrait background by the ratio of screen width to the canvas reference width, then sets
 * isDone. TakeScreenshot clears isDone, and its coroutine sets it again once the capture exists.
 * CreateScreenshotwithLogo must follow a capture, because it reads screenshotTexture and then
 * destroys it. All resizing goes through GPUScale, which draws into the shared rtt field that
 * ScaledTexture reads back and then destroys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static CaptureScreenshot instance;	
	public CanvasScaler cs;
	
	public Texture2D iconTexture;
	public Texture2D portraitBackground;

	public int iconPaddingX;
	public int iconPaddingY;

	Texture2D screenshotWithLogoTexture;	
	Texture2D screenshotTexture;

	public Texture2D ScreenshotWithLogoTexture { get { return screenshotWithLogoTexture; } }
	public Texture2D ScreenshotTexture { get { return screenshotTexture; } }

	public bool isDone;

	private void Awake()
	{
		if (instance == null) 
		{
			instance = this;
		} 
		else 
		{
			Destroy (this.gameObject);
		}


		StartCoroutine (starter ());
	}

	IEnumerator starter()
	{
		// Scaling starts 0.1 s after Awake rather than inside it.
		yield return new WaitForSeconds (0.1f);

		// Screen.width is an int, but referenceResolution.x is a float, so this is float division:
		// a 1080 px screen with a 720 reference width gives 1.5, and a padding of 20 becomes 30.
		float scale = Screen.width / cs.referenceResolution.x;

		iconPaddingX =(int)(iconPaddingX* scale);
		iconPaddingY =(int)(iconPaddingY* scale);

		int w = iconTexture.width;
		int h = iconTexture.height;
		// isAsset is true, so the source asset is kept, and the copy is ARGB32, which keeps the
		// alpha the icon blend needs.
		iconTexture = ScaledTexture (iconTexture, (int)(w * scale), (int)(h * scale), FilterMode.Bilinear, true);

		w = portraitBackground.width;
		h = portraitBackground.height;
		portraitBackground = ScaledTexture (portraitBackground, (int)(w * scale), (int)(h * scale), FilterMode.Bilinear, true);

		isDone = true;

		Resources.UnloadUnusedAssets ();
	}

	public void ClearScreenshots()
	{
		// After this, both properties compare equal to null under Unity's object equality until a
		// new capture is made.
		Destroy (screenshotTexture);
		Destroy (screenshotWithLogoTexture);

		Resources.UnloadUnusedAssets();
	}

	public void CreateScreenshotwithLogo()
	{
		if (screenshotWithLogoTexture != null) 
		{
			Destroy (screenshotWithLogoTexture);
		}

		int yOff = 0;
		int width = Screen.width;
		int height = Screen.height;

		if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT) 
		{
			// Portrait: the background is copied in whole, and the capture is pasted over it.
			screenshotWithLogoTexture = new Texture2D (portraitBackground.width, portraitBackground.height, TextureFormat.RGB24, false);
			screenshotWithLogoTexture.SetPixels (portraitBackground.GetPixels ());

			// Scales the capture to the background height and keeps its aspect ratio. With a
			// 1080x1920 screen and a 1440x2560 background, the width is 2560*1080/1920 = 1440.
			// Because isAsset is false, the old capture is destroyed and replaced.
			screenshotTexture = ScaledTexture (screenshotTexture, (int)((float)portraitBackground.height * width / height), portraitBackground.height);

			// Centres the capture horizontally and aligns it to the bottom (yOff 0). For example,
			// a 1200-wide capture on a 1440-wide background starts at x = 120.
			screenshotWithLogoTexture.SetPixels ((portraitBackground.width - screenshotTexture.width) / 2, yOff, screenshotTexture.width, screenshotTexture.height, screenshotTexture.GetPixels ());		
		} 
		else 
		{
			screenshotWithLogoTexture = new Texture2D (screenshotTexture.width, screenshotTexture.height, TextureFormat.RGB24, false);
			screenshotWithLogoTexture.SetPixels (screenshotTexture.GetPixels ());
		}

		// The capture is used up here, so each call needs a fresh TakeScreenshot first.
		Destroy (screenshotTexture);

		for (int x = 0; x < iconTexture.width; x++) 
		{
			for (int y = 0; y < iconTexture.height; y++) 
			{
				// Texture coordinates start at the bottom-left. The icon's alpha is the blend
				// factor: 1 writes the icon pixel, 0 keeps the screenshot pixel, and 0.5 mixes the
				// two halfway.
				screenshotWithLogoTexture.SetPixel (iconPaddingX + x, iconPaddingY + y, Color.Lerp (screenshotWithLogoTexture.GetPixel (iconPaddingX + x, iconPaddingY + y), iconTexture.GetPixel (x, y), (iconTexture.GetPixel (x, y)).a));
			}
		}

		// Sends every SetPixel change to the GPU in one upload.
		screenshotWithLogoTexture.Apply();
	}

	public void TakeScreenshot()
	{	
		isDone = false;

		StartCoroutine (TakeScreenshotCoroutine ());
	}

	public IEnumerator TakeScreenshotCoroutine()
	{
		// Waiting for the end of the frame means ReadPixels sees the fully rendered frame.
		yield return new WaitForEndOfFrame ();

		if (screenshotTexture != null) 
		{
			Destroy (screenshotTexture);
		}

		int width = Screen.width;
		int height = Screen.height;

		screenshotTexture = new Texture2D (width, height, TextureFormat.RGB24, false);

		// Copies from the active render target, which here is the screen, into the texture at its
		// origin.
		screenshotTexture.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		screenshotTexture.Apply ();

		isDone = true;
	}

	RenderTexture rtt;

	public Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Bilinear, bool isAsset = false)
	{	
		Rect texR = new Rect(0,0,width,height);
		GPUScale(src,width,height,mode);

		Texture2D result;

		// Assets get a new ARGB32 texture; runtime textures keep their own format.
		if (isAsset) 
		{
			result = new Texture2D (width, height, TextureFormat.ARGB32, true);
		} else {
			result = new Texture2D (width, height, src.format, true);
		}

		result.Resize(width, height);
		// Reads from rtt, which GPUScale has left as the active render target, and rebuilds the
		// mipmaps.
		result.ReadPixels(texR,0,0,true);

		if (!isAsset) {Destroy (src);} 

		// Detaches rtt before destroying it, so the active target no longer refers to it.
		RenderTexture.active = null;
		Destroy (rtt);

		return result;
	}

	/// <summary>
	/// Stretches src over a new width x height render target and leaves that target active for
	/// ScaledTexture to read.
	/// </summary>
	void GPUScale (Texture2D src, int width, int height, FilterMode fmode) 
	{
		src.filterMode = fmode;
		// Uploads any pending pixel changes, with mipmaps, so the draw samples the current pixels.
		src.Apply(true);

		rtt = new RenderTexture (width, height, 32);

		Graphics.SetRenderTarget(rtt);

		// Sets up a 0..1 coordinate space, so the unit rect below covers the whole target and the
		// texture is resampled with the chosen filter.
		GL.LoadPixelMatrix(0,1,1,0);

		GL.Clear (true, true, new Color (0, 0, 0, 0));
		Graphics.DrawTexture (new Rect (0, 0, 1, 1), src);
	}
}
