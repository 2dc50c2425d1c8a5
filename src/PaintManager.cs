/*
 * Paints stains into per-material mask render textures where a ray hits a paintable mesh, and
 * saves and restores those masks. Paint checks that the hit collider has a PaintData with a
 * renderer and painting enabled. PaintSetTexture then walks the renderer's materials, SetTexture
 * creates the masks on first use and registers the PaintData, and Draw stamps the brush in pixel
 * space. A JSON proxy saves only GlobalId, while the binary pack stores the raw mask bytes under
 * that id. On load, the bytes are held until the scene finishes loading and are then matched to
 * live PaintData by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

public class PaintManager : LanleTix.Singleton<PaintManager>, ISaveable
{
	public List<PaintData> PaintData;
	[SerializeField] private BrushData _clearBrush;
	[SerializeField] private LayerMask _layer;
	[SerializeField] private LayerMask _multiLayer;
	[SerializeField] private ParticleSystem _stainParticles;
	[SerializeField, Header("Particles only for tests in editor")] private ParticleSystem _stainParticlesEditor;
	[SerializeField] private ParticleSystem _stainParticlesProduct;
	private Texture2D normalColorTexture;
	private PaintManagerJsonSaveProxy jsonSaveProxy;
	private Material _clearMaterial;
	private ParticleSystem _editorParticles;
	private RaycastHit _hit;
	/// <summary>
	/// int.MinValue means not yet assigned. The getter treats it and 0 alike and fetches a new id
	/// from the save manager on the first read.
	/// </summary>
	private int _globalId = int.MinValue;

	public Material DrawMaterial { get; private set; }
	public int GlobalId
	{
		get
		{
			if (_globalId == int.MinValue || _globalId == 0)
			{
				_globalId = Game.SaveLoadManager.GetGlobalId();
			}

			return _globalId;
		}
		private set => _globalId = value;
	}

	public LayerMask PaintLayers => _multiLayer;

	/// <summary>
	/// Filled by DeserializeBinary with blobs keyed by save id, then read and cleared once the
	/// scene finishes loading.
	/// </summary>
	public Dictionary<int, byte[]> BinaryDataCollection { get; set; }

	public static void DrawMeshWithMaterialOnTarget(Mesh mesh, Matrix4x4 localToWorldMatrix, Material material,
		int materialPass, RenderTexture target)
	{
		// The active target is set back to null afterwards, not to whatever was active before the
		// call.
		RenderTexture.active = target;
		material.SetPass(materialPass);
		Graphics.DrawMeshNow(mesh, localToWorldMatrix);
		RenderTexture.active = null;
	}

	public static void ClearRT(RenderTexture renderTexture)
	{
		ClearRT(renderTexture, Color.clear);
	}

	public static void ClearRT(RenderTexture renderTexture, Color color)
	{
		// The previously active target is restored, so the caller's render state is unchanged.
		var tmpRT = RenderTexture.active;
		RenderTexture.active = renderTexture;
		GL.Clear(true, true, color);
		RenderTexture.active = tmpRT;
	}

	public void AddPaintData(PaintData data)
	{
		// Keeps the list free of duplicates, because SetTexture calls this each time a material
		// gets new masks.
		if (PaintData.Contains(data)) return;
		PaintData.Add(data);
	}

	public static Texture2D ConvertToTexture2d(Texture texture)
	{
		// Returns null both for null input and for a texture that is already a Texture2D, so
		// GetTextureData handles Texture2D itself. Any other texture is read back through
		// ReadPixels from the active target, and that target is left active afterwards.
		if (texture == null || texture is Texture2D)
			return null;

		Texture2D texture2d = new Texture2D(texture.width, texture.height);
		RenderTexture renderTexture = (RenderTexture) texture;
		RenderTexture.active = renderTexture;
		texture2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		texture2d.Apply();
		return texture2d;
	}

	public void CreateStainParticles(Vector3 postion, Vector3 direction, BrushData brushData, ParticlesType type = ParticlesType.Fluid, bool destroyBrushData = false)
	{
		// Fluid uses the stain particles, and every other type uses the product particles.
		var particle = Instantiate(type == ParticlesType.Fluid ? _stainParticles : _stainParticlesProduct, postion, Quaternion.LookRotation(direction));
		var brush = particle.GetComponent<Brush>();

		var main = particle.main;
		// Speed scales with the current throw force. For example, a force of 1.5 triples the
		// prefab's start speed.
		main.startSpeedMultiplier *= Game.KitchenServices.KitchenInput.ThrowForce * 2;

		if (brushData != null)
		{
			brush.Data = brushData;
		}

		// Destruction happens one second after the start lifetime, so a lifetime of 2 s gives a
		// delay of 3 s.
		float destroyDelay = particle.main.startLifetimeMultiplier + 1;

		if (destroyBrushData)
		{
			Destroy(brushData, destroyDelay);
		}

		Destroy(particle.gameObject, destroyDelay);
	}

	public void Paint(PaintInfoData paintInfoData)
	{
		if (paintInfoData.RaycastHit.collider == null)
		{
			return;
		}

		var meshCollider = paintInfoData.RaycastHit.collider as MeshCollider;

		var paintData = paintInfoData.RaycastHit.collider.GetComponent<PaintData>();
		bool paintDataMeshIsNotNull = paintData != null && paintData.Mesh != null;
		// A collider without PaintData counts as enabled here, but IsCorrectHit still rejects it.
		bool isPaintingEnabled = paintData == null || paintData.IsPaintingEnabled;
		// A null id accepts any target. Otherwise only a PaintData with exactly that Id passes.
		bool isCorrectGlobalId = paintInfoData.SpecificIdFeasibleToPaint == null ||
								 (paintData != null && paintInfoData.SpecificIdFeasibleToPaint == paintData.Id);

		// This stays null, so Draw skips the extra target on this path.
		RenderTexture currentRenderTexture = null;
		if (isPaintingEnabled && IsCorrectHit(meshCollider, paintData) && isCorrectGlobalId)
		{
			PaintSetTexture(paintInfoData, paintData, paintDataMeshIsNotNull, ref currentRenderTexture, false);
		}
	}

	public void Paint(PaintInfoData paintInfoData, float angle, ref RenderTexture currentRenderTexture, bool shouldFailure)
	{
		// DrawMaterial is shared by every stroke, so the angle is set for this stroke only and
		// reset to 0 afterwards.
		DrawMaterial.SetFloat("_Angle", angle);
		Paint(paintInfoData, ref currentRenderTexture, shouldFailure);
		DrawMaterial.SetFloat("_Angle", 0f);
	}

	/// <summary>
	/// Works like the single-argument overload but has no id filter, and the caller supplies the
	/// extra render target and the failure flag.
	/// </summary>
	public void Paint(PaintInfoData paintInfoData, ref RenderTexture currentRenderTexture, bool shouldFailure)
	{
		if (paintInfoData.RaycastHit.collider == null)
		{
			return;
		}

		var meshCollider = paintInfoData.RaycastHit.collider as MeshCollider;

		var paintData = paintInfoData.RaycastHit.collider.GetComponent<PaintData>();
		bool paintDataMeshIsNotNull = paintData != null && paintData.Mesh != null;

		if ((paintData == null || paintData.IsPaintingEnabled) && IsCorrectHit(meshCollider, paintData))
		{
			PaintSetTexture(paintInfoData, paintData, paintDataMeshIsNotNull, ref currentRenderTexture, shouldFailure);
		}
	}

	private void PaintSetTexture(PaintInfoData paintInfoData, PaintData data, bool paintDataMeshIsNotNull, ref RenderTexture currentRenderTexture, bool shouldFailure)
	{
		// Every material with a stain-capable shader is painted, so a renderer with two matching
		// materials receives two stamps.
		for (int i = 0; i < data.Renderer.materials.Length; i++)
		{
			if (IsCorrectShader(data.Renderer.materials[i].shader.name))
			{
				if (paintDataMeshIsNotNull)
				{
					// When the PaintData has a mesh, a clone is painted. The hit is recast on
					// _layer from the stored origin and direction, which replaces the original hit
					// and its texture coordinates.
					data = data.Clone();
					Raycast(out paintInfoData.RaycastHit, _layer, paintInfoData.Origin, paintInfoData.Direction);
				}

				SetTexture(paintInfoData.RaycastHit, data, paintInfoData.BrushData, data.Renderer.materials[i],
					ref currentRenderTexture, shouldFailure, paintInfoData.Color);
			}

		}
	}

	public void RemovePaintData(PaintData data)
	{
		if (PaintData.Contains(data))
		{
			PaintData.Remove(data);
		}
	}

	[ContextMenu("Reset all materials")]
	public void ResetAllMaterials()
	{
		// Writes to shared materials, so the reset reaches every renderer that uses each material.
		var mask = Resources.Load<Texture>("PaintingSystemData/Alpha");
		var normalFillMask = Resources.Load<Texture>("PaintingSystemData/sauces_n");

		foreach (var paintData in PaintData)
		{
			var mat = paintData.GetComponent<Renderer>().sharedMaterial;
			mat.SetFloat("_StainOpacity", 0.65f);
			mat.SetTexture("_StainMaskMap", mask);
			mat.SetTexture("_StainMaskNormalMap", null);
			mat.SetFloat("_StainMaskNormal", 0.5f);
			mat.SetFloat("_StainMaskNormalFill", 0.3f);
			mat.SetTexture("_StainMaskNormalFillMap", normalFillMask);
			mat.SetFloat("_StainMaskSmooth", 0.3f);

			if (IsCorrectShader(mat.shader.name))
			{
				mat.SetFloat("_StainMaskBrightness", 1.25f);
				mat.SetFloat("_StainMaskContrast", 1f);
			}
		}
	}

	public ISavePack JsonSave()
	{
		var save = new PaintManagerSaveJson();
		save.Set(GlobalId);
		return save;
	}

	public PaintManagerSave BinarySave()
	{
		PaintManagerSave save = new PaintManagerSave
		{
			PaintDataSaveCollection = new List<PaintManagerSave.PaintDataSave>()
		};
		try
		{
			foreach (var paintData in PaintData)
			{
				// Materials without a stain mask property are left out of the save.
				if (!paintData.StainMaterial.HasProperty("_StainMaskMap")) continue;

				var maskTexture = paintData.StainMaterial.GetTexture("_StainMaskMap");
				var normalMaskTexture = paintData.StainMaterial.GetTexture("_StainMaskNormalMap");

				PaintManagerSave.PaintDataSave dataSave = new PaintManagerSave.PaintDataSave
				{
					Id = paintData.Movable == null ? paintData.Id : paintData.Movable.GlobalId,
					RawStainMask = GetTextureData(maskTexture),
					RawStainNormalMask = GetTextureData(normalMaskTexture),
					StainMaskWidth = maskTexture.width,
					StainMaskHeight = maskTexture.height
				};

				save.PaintDataSaveCollection.Add(dataSave);
			}
		}
		catch (Exception e)
		{
			// Any exception discards the entries collected so far, so a save holds either every
			// mask or none.
			save = new PaintManagerSave
			{
				PaintDataSaveCollection = new List<PaintManagerSave.PaintDataSave>()
			};
			Debug.LogError($"Error during saving in PaintManager - {e}");
		}

		return save;
	}

	protected override void Init()
	{
		base.Init();
		PaintData = new List<PaintData>();

		DrawMaterial = new Material(Shader.Find("Custom/DrawTexture"));
		_clearMaterial = new Material(Shader.Find("Custom/ClearTexture"));

		jsonSaveProxy = new PaintManagerJsonSaveProxy();
		// The proxy, at priority 99, saves GlobalId as JSON. The manager itself, at priority 100,
		// supplies the binary pack.
		Game.SaveLoadManager.RegisterToSave(jsonSaveProxy);
		Game.SaveLoadManager.RegisterToSave(this);

		InitializeNormalColorTexture();
	}

	protected override void SingletonClose()
	{
		base.SingletonClose();
		Game.SaveLoadManager.UnregisterFromSave(jsonSaveProxy);
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	protected override void ReInit()
	{
		base.ReInit();
		// Only the registered PaintData list is dropped. The materials, save registration and
		// GlobalId are kept.
		PaintData = new List<PaintData>();
	}

	private void InitializeNormalColorTexture()
	{
		normalColorTexture = new Texture2D(1, 1);
		// Holds the flat normal-map colour, which is used to fill new normal masks so unpainted
		// areas add no bump.
		normalColorTexture.SetPixel(0, 0, new Color(.5f, .5f, 1f));
		normalColorTexture.Apply();
	}

	private RenderTexture CreateClearRenderTexture(int resolution, bool normal = false)
	{
		// Creates a square target with no depth buffer, filled black for stain masks or with the
		// flat normal colour for normal masks.
		var texture = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.ARGB32);
		if (normal)
		{
			Graphics.Blit(normalColorTexture, texture);
		}
		else
		{
			Graphics.Blit(Texture2D.blackTexture, texture);
		}
		return texture;
	}

	private void Draw(RenderTexture texture, float posX, float posY,
		PaintData data, BrushData brush, Material paintMaterial, bool drawNormal = false)
	{
		if (texture == null)
			return;

		brush.GetBrushTextures(out Texture2D diffuseBrush, out Texture2D normalBrush);

		var currentMultiplier = data.Multiplier;
		var currentResolution = data.Resolution;
		// MaskBrushSize is inverted: a value of 100 gives a divisor of 1, so higher values make
		// the stamp larger.
		var currentBrushSize = (101f - brush.MaskBrushSize);
		var currentTexture = drawNormal ? normalBrush : diffuseBrush;

		int width = currentTexture.width;
		int height = currentTexture.height;

		// The stamp is centred on the hit. For example, a 64-pixel brush with divisor 1 and
		// multiplier 2 is 256 pixels wide and starts 128 pixels before posX. Y is flipped against
		// the texture height because the pixel matrix below grows downward.
		float offsetX = posX - (width / (currentBrushSize / currentMultiplier));
		float offsetY = (texture.height - posY) - (height / (currentBrushSize / currentMultiplier));

		float scaleX = width / (currentBrushSize / currentMultiplier * .5f);
		float scaleY = height / (currentBrushSize / currentMultiplier * .5f);

		Rect rect = new Rect(offsetX, offsetY, scaleX, scaleY);

		RenderTexture.active = texture;
		GL.PushMatrix();
		// Pixel space spans data.Resolution, which matches masks created by SetTexture at that
		// size.
		GL.LoadPixelMatrix(0, currentResolution, currentResolution, 0);
		Graphics.DrawTexture(rect, currentTexture, paintMaterial);
		GL.PopMatrix();
		RenderTexture.active = null;
	}

	public static byte[] GetTextureData(Texture texture)
	{
		// A null texture gives null bytes, and the loader skips any entry whose masks are null.
		if (texture == null) return null;

		var texture2d = texture as Texture2D;
		if (texture2d == null)
		{
			// Copies the texture into a temporary Texture2D, reads its bytes and then destroys the
			// copy.
			texture2d = ConvertToTexture2d(texture);
			var rawData = texture2d.GetRawTextureData();
			Object.Destroy(texture2d);
			return rawData;
		}

		return texture2d.GetRawTextureData();
	}

	private bool IsCorrectHit(MeshCollider meshCollider, PaintData data)
	{
		// Requires a MeshCollider, because Unity fills RaycastHit.textureCoord only for mesh
		// colliders.
		return meshCollider != null && data != null && data.Renderer != null;
	}

	private bool IsCorrectShader(string shaderName)
	{
		return shaderName == "StandardWithMask" ||
			   shaderName == "StandardWithMaskAndAlpha" ||
			   shaderName == "StandardWithMaskDetail" ||
			   IsProductsShader(shaderName);
	}

	private bool IsProductsShader(string shaderName)
	{
		return shaderName == "Custom/Product Single Stage Shader" ||
			   shaderName == "Custom/Product Triple Stage Shader";
	}

	private void Raycast(out RaycastHit hit, LayerMask layer, Vector3 origin, Vector3 direction)
	{
		Physics.Raycast(origin, direction, out hit, Mathf.Infinity, layer);
	}

	private void SetTexture(RaycastHit hit, PaintData data, BrushData brush, Material material, ref RenderTexture currentRenderTexture, bool shouldFailure, Color? customColor = null)
	{
		if (brush == null)
			return;

		// Scales the UV to pixels. For example, UV (0.25, 0.5) at resolution 1024 gives (256,
		// 512).
		var textureCoord = hit.textureCoord * data.Resolution;

		var mat = brush.Type == BrushType.Draw ? DrawMaterial : _clearMaterial;
		if (mat.HasProperty("_Color"))
		{
			// The ?? applies after the multiplication. With no custom colour the product is null,
			// so white is used and the brush colour has no effect.
			mat.SetColor("_Color", brush.BrushColor * customColor ?? Color.white);
		}

		// Masks are created on the first stroke to a material that lacks either texture, and both
		// are replaced even if only one was missing. The clone's parent is registered, so saves
		// refer to the original PaintData.
		if (material.GetTexture("_StainMaskMap") == null ||
			material.GetTexture("_StainMaskNormalMap") == null)
		{
			AddPaintData(data.ClonedObjectParent ?? data);

			var stainMaskRT = CreateClearRenderTexture(data.Resolution);
			var normalRT = CreateClearRenderTexture(data.Resolution, true);

			material.SetTexture("_StainMaskMap", stainMaskRT);
			material.SetTexture("_StainMaskNormalMap", normalRT);
		}

		// shouldFailure leaves the material masks untouched and draws only into the extra target.
		if (!shouldFailure)
		{
			Draw((RenderTexture)material.GetTexture("_StainMaskMap"),
				textureCoord.x, textureCoord.y, data, brush, mat);

			Draw((RenderTexture)material.GetTexture("_StainMaskNormalMap"),
				textureCoord.x, textureCoord.y, data, brush, mat, true);
		}

		// Draw returns at once when this is null.
		Draw(currentRenderTexture, textureCoord.x, textureCoord.y, data, brush, mat);
	}

	private void Update()
	{

	}

	public ISavePack SaveYourself()
	{
		// The manager's own pack is empty here. Its BinaryData later produces the mask payload
		// through BinarySave.
		return new PaintManagerSave();
	}

	public int SavePriority => 100;
	public bool SaveInDefaultSave => true;

	private class PaintManagerJsonSaveProxy : ISaveable
	{
		public bool SaveInDefaultSave => true;
		/// <summary>
		/// Stored as a separate save entry, so GlobalId is saved as JSON apart from the mask bytes.
		/// </summary>
		public int SavePriority => 99;

		public ISavePack SaveYourself()
		{
			return Singleton<PaintManager>.Me.JsonSave();
		}
	}

	[Serializable]
	public class PaintManagerSave : ISavePack
	{
		public List<PaintDataSave> PaintDataSaveCollection;

		public void AfterLoad()
		{
			// Restoring waits until the scene has loaded, so that the scene's PaintData objects
			// exist when they are matched.
			Singleton<GameManager>.Me.OnLoadSceneComplete += OnLoadSceneComplete;
		}

		private void OnLoadSceneComplete()
		{
			// Replaces this pack's list with the entry stored under the manager's GlobalId, if the
			// dictionary has one.
			TryFetchDeserializePaintData(Singleton<PaintManager>.Me.BinaryDataCollection);

			if (PaintDataSaveCollection == null || PaintDataSaveCollection.Count == 0)
			{
				return;
			}

			// Every PaintData in the loaded scene is matched by the same id rule that BinarySave
			// used.
			var allPaintData = FindObjectsOfType<PaintData>();
			for (var i = 0; i < allPaintData.Length; i++)
			{
				var value = allPaintData[i];
				var savedPaintData = PaintDataSaveCollection.Find(x =>
					x.Id == (value.Movable == null ? value.Id : value.Movable.GlobalId));
				if (savedPaintData != null)
				{
					// Both the saving and the loading side use default-format Texture2Ds, so the
					// saved byte count matches what LoadRawTextureData expects for the same size.
					// The result is blitted into ARGB32 render textures because SetTexture draws
					// into render textures.
					var receivedMask = new Texture2D(savedPaintData.StainMaskWidth, savedPaintData.StainMaskHeight);
					var receivedNormalMask = new Texture2D(savedPaintData.StainMaskWidth, savedPaintData.StainMaskHeight);

					var subbedMask = new RenderTexture(savedPaintData.StainMaskWidth,
						savedPaintData.StainMaskHeight,
						0, RenderTextureFormat.ARGB32);

					var subbedNormalMask = new RenderTexture(savedPaintData.StainMaskWidth,
						savedPaintData.StainMaskHeight,
						0, RenderTextureFormat.ARGB32);

					if (savedPaintData.RawStainMask != null && savedPaintData.RawStainNormalMask != null)
					{
						receivedMask.LoadRawTextureData(savedPaintData.RawStainMask);
						receivedNormalMask.LoadRawTextureData(savedPaintData.RawStainNormalMask);

						receivedMask.Apply();
						receivedNormalMask.Apply();

						Graphics.Blit(receivedMask, subbedMask);
						Graphics.Blit(receivedNormalMask, subbedNormalMask);

						value.StainMask = subbedMask;
						value.StainNormalMask = subbedNormalMask;
						value.Initialize();
					}
				}
			}

			// Both collections are cleared once the data is restored, so a later scene load does
			// not apply it again.
			Singleton<PaintManager>.Me.BinaryDataCollection?.Clear();
			PaintDataSaveCollection?.Clear();

			Singleton<GameManager>.Me.OnLoadSceneComplete -= OnLoadSceneComplete;
		}

		public void BeforeSave()
		{

		}

		public bool BinaryData(out int id, out byte[] data)
		{
			// Serialises the whole binary save and files it under GlobalId, the key that
			// TryFetchDeserializePaintData looks up.
			data = Singleton<PaintManager>.Me.BinarySave().ObjectToByteArray();
			id = Singleton<PaintManager>.Me.GlobalId;
			return true;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
			// Copies the dictionary because it is read only after the scene finishes loading.
			Singleton<PaintManager>.Me.BinaryDataCollection = new Dictionary<int, byte[]>(data);
		}

		private void TryFetchDeserializePaintData(Dictionary<int, byte[]> data)
		{
			if (data.TryGetValue(Singleton<PaintManager>.Me.GlobalId, out byte[] value))
			{
				var received = value.ByteArrayToObject<PaintManagerSave>();
				PaintDataSaveCollection = received.PaintDataSaveCollection;
			}
		}

		[Serializable]
		public class PaintDataSave
		{
			public int Id;
			public byte[] RawStainMask;
			public byte[] RawStainNormalMask;
			public int StainMaskHeight;
			public int StainMaskWidth;
		}
	}

	[Serializable]
	public class PaintManagerSaveJson : ISavePack
	{
		public int PaintManagerGlobalId;

		public void Set(int paintManagerGlobalId)
		{
			PaintManagerGlobalId = paintManagerGlobalId;
		}

		public void AfterLoad()
		{
			// Restores the saved id so the binary lookup after the scene loads uses the same key.
			// Without it, the getter would request a new id.
			Singleton<PaintManager>.Me.GlobalId = PaintManagerGlobalId;
		}

		public void BeforeSave()
		{

		}

		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			// The JSON pack carries no binary payload.
			return false;
		}
		
		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{

		}
	}
}
