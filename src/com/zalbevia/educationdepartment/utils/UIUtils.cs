using UnityEngine;

namespace com.zalbevia.educationdepartment.utils
{
    public static class UIUtils
    {
        /// <summary>
        /// A readable copy of the texture.
        /// </summary>
        public static Texture2D TextureToTexture2D(Texture texture)
        {
            Texture2D copy = new Texture2D(texture.width, texture.height);
            copy.SetPixels(((Texture2D)texture).GetPixels());
            copy.Apply();
            return copy;
        }
    }
}
