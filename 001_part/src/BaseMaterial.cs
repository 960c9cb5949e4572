using UnityEngine;

[System.Serializable]
public class BaseMaterial : MonoBehaviour 
{
    public string materialFile = string.Empty;

    public Color color = Color.white;

    public virtual void Start()
    {
        if (materialFile != string.Empty)
        {
            
            // A trailing .png is removed because Resources.Load takes paths without extensions.
            if (materialFile.EndsWith(".png"))
                materialFile = materialFile.Substring(0, materialFile.Length - ".png".Length);

            // Texture is looked up in Resources/PNG by file name and put on a copy of the shared
            // BaseMaterial.
            renderer.material = Resources.Load("BaseMaterial", typeof(Material)) as Material;
            renderer.material.mainTexture = Resources.Load("PNG/" + materialFile, typeof(Texture2D)) as Texture2D;
            renderer.material.color = color;
        }
    }

    public virtual void SetMatColor(Color c)
    {
        color = c;
        // Color is kept even without a renderer so Start can apply it later.
        if (renderer && renderer.material)
            renderer.material.color = c;
    }

    public virtual void Update()
    {
        // Each frame the field is set to the current texture name, so an edit in the inspector is
        // overwritten; without a texture the field keeps its value.
        if (renderer.material.mainTexture)
            materialFile = renderer.material.mainTexture.name;
    }
}
