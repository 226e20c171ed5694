/*
 * Shows the PNG saved as sc3d_draw.png in persistent data on this object's RawImage, and deletes
 * that file on request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class cs_img_load : MonoBehaviour
{
    // The texture the last f_load made; the next load destroys it before making its own.
    private Texture2D loaded_texture;

    void Start()
    {
        
    }

    public void f_load()
    {
        string tmp_path = Path.Combine(Application.persistentDataPath, "sc3d_draw.png");

        if (File.Exists(tmp_path))
        {          
            byte[] bytes = File.ReadAllBytes(tmp_path);

            if (loaded_texture != null)
            {
                Destroy(loaded_texture);
            }
            // LoadImage resizes the texture to the PNG's own size, so 512×512 is only the starting
            // size.
            Texture2D texture = new Texture2D(512, 512, TextureFormat.ARGB32, true);
            texture.LoadImage(bytes);
            loaded_texture = texture;

            this.GetComponent<RawImage>().texture = texture;


        }
    }

    /// <summary>
    /// Removes only the file; a texture already shown stays on the RawImage until the next load.
    /// </summary>
    public void f_delete()
    {
        string tmp_path = Path.Combine(Application.persistentDataPath, "sc3d_draw.png");
        if (File.Exists(tmp_path))
        {
            File.Delete(tmp_path);
        }
    }
}
