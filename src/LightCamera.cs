using UnityEngine;

/// <summary>
/// Renders the scene into a full-screen texture with a flat light-colour shader, tinted by its
/// background colour.
/// </summary>
public class LightCamera : Container {

	/// <summary>
	/// Static so rooms and lightning can tint lighting without a reference; only one LightCamera is
	/// expected.
	/// </summary>
	static Camera myCamera;
	static Color myColor;
	static float lightingEffect;
	static Color defaultColor;
	Shader replacement;
	int defaultLayer;
	int lightColorProperty;

	Renderer[] rends;
	Shader[] shads;

	void Awake () {
		myCamera = camera;
		myColor = myCamera.backgroundColor;
		defaultColor = myCamera.backgroundColor;
	}

	public static void EnableRender(bool enable){
		myCamera.enabled = enable;
	}
	void Start () {
		replacement = Shader.Find("Hidden/Light Flat Color");
		// Size is fixed at start; the texture is exposed to all shaders as _RT.
		myCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 16);
		myCamera.targetTexture.filterMode = FilterMode.Bilinear;
		myCamera.aspect = (float)Screen.width/(float)Screen.height;

		Shader.SetGlobalTexture("_RT", myCamera.targetTexture);
		
		lightColorProperty = Shader.PropertyToID("_LightColor");
		defaultLayer = LayerMask.NameToLayer("Default");
	}
	
	public static void AffectBaseLighting(float input){
		if(myCamera == null){
			Debug.LogError("No lightcamera yet");
			return;
		}
		// Example: lightingEffect 0 blacks the scene out, 4 makes it four times brighter. It stays
		// 0 until LightingEffect is called.
		myCamera.backgroundColor = myColor*input*lightingEffect;
	}
	public static void LightingEffect(float input){
		lightingEffect = input;
	}
	public static void SetLightColor(Color color){
		myColor = color;
	}
	public static void ResetLightColor () {
		myColor = defaultColor;
	}

	void OnPreRender () {
		// Collects renderers every frame so objects spawned since last frame are swapped too.
		rends = FindObjectsOfType<Renderer>();
		shads = new Shader[rends.Length];
		for(int i = 0; i < rends.Length; i++){
			// Original shaders are stored for every renderer so OnPostRender can restore them by
			// the same index.
			shads[i] = rends[i].sharedMaterial.shader;
			if(rends[i].gameObject.layer == defaultLayer){ // Only change shaders on objects that are on the Default layer, this doesn't take into account the camera's culling mask
				// sharedMaterial changes every object using that material, hence the restore after
				// rendering.
				rends[i].sharedMaterial.shader = replacement;
			}
		}
		Shader.SetGlobalColor(lightColorProperty, myCamera.backgroundColor);
	}

	void OnPostRender() {
		// Reset shaders after Rendering, last first, so a material shared by several renderers gets
		// back the shader its first renderer stored, not the replacement a later one saw.
		for(int i = rends.Length - 1; i >= 0; i--){
			if(rends[i].gameObject.layer == defaultLayer){
				rends[i].sharedMaterial.shader = shads[i];
			}
		}
	}
}
