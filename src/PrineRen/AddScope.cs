/*
 * Renders the camera `cam` into a new ARGB32 texture sized `reticlesizeX` by `reticlesizeY` and
 * shows that texture on `mr1` through a material built from `shad`. `Start` does this once, with
 * the reticle distance and vignette values set to zero.
 */
using FistVR;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Unity;
using UnityEngine;

namespace PrineRen
{
	public class AddScope : MonoBehaviour
	{

		private void Start()
		{
			RenderTexture renderTexture = new RenderTexture(this.reticlesizeX, this.reticlesizeY, 16, RenderTextureFormat.ARGB32);
			renderTexture.Create();
			this.cam.targetTexture = renderTexture;
			Material material = new Material(shad);
			material.SetTexture("_ReticleTex", renderTexture);
			// The same texture fills both the reticle and the zoom slots, so a single camera feeds
			// both layers.
			material.SetTexture("_ZoomTex", renderTexture);
			material.SetFloat("_ReticleDistance", 0f);
			material.SetFloat("_VignetteSmoothness", 0f);
			material.SetFloat("_VignetteRadius", 0f);
			this.mr1.material = material;
		}
		public Camera cam;

		public int reticlesizeX = 1024;

		public int reticlesizeY = 1024;

		public Shader shad;

		public MeshRenderer mr1;
	}
}
