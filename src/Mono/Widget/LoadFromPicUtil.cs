/*
 * Puts an image into a UI Image from the first source that has it: the persistent data folder,
 * then Resources, then a web download. The web path saves what it downloads into the persistent
 * folder under the same relative path, so later LoadTexture calls find it locally. The same
 * relative path is used by all three sources and by SaveImage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

namespace Game.Client.Mono.Widget
{
    public class LoadImage
    {
        /// <summary>
        /// Returns quietly on a null or empty path or when the object has no Image; without a mono
        /// there is no web fallback.
        /// </summary>
        public static void LoadTexture(string path, GameObject image, MonoBehaviour mono = null)
        {
            if (path == null || path.Length <= 0)
            {
                return;
            }
            if (image.GetComponent<Image>() == null)
            {
                return;
            }
            try
            {
                // For example, "icons/a.png" becomes persistentDataPath + "/icons/a.png".
                string PicPath = GetPersistentFilePath() + path;
                if (File.Exists(PicPath))
                {
                    Debug.Log("本地文件：" + path);
                    FileStream fs = new FileStream(PicPath, FileMode.Open, FileAccess.Read); //读取文件    
                    fs.Seek(0, SeekOrigin.Begin);
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    fs.Close();
                    fs.Dispose();
                    fs = null;
                    // The 0×0 texture is resized by LoadImage to the decoded image's size.
                    Texture2D texture = new Texture2D(0, 0);
                    texture.LoadImage(bytes);
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    image.GetComponent<Image>().sprite = sprite;
                }
                else
                {
                    // Resources paths have no extension, so everything from the last dot is cut:
                    // "icons/a.png" becomes "icons/a". A path with no dot makes Substring throw,
                    // and the catch below logs it.
                    Texture2D texture = (Texture2D)Resources.Load(path.Substring(0, path.LastIndexOf(".")));
                    if (texture)
                    {
                        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        image.GetComponent<Image>().sprite = sprite;
                    }
                    else if (mono)
                    {
                        // The same relative path is used as the URL suffix and as the save path,
                        // which is how the download gets cached.
                        mono.StartCoroutine(LoadTextureByWWW(AppConfig.ResourceWebSite, image, path));
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Creates each folder level, then writes PNG or JPG chosen by the name; for example,
        /// "a/b/c.png" creates a/ and a/b/ under the persistent path and then writes c.png. Any
        /// other extension returns without writing.
        /// </summary>
        public static void SaveImage(string path, Texture2D texture)
        {
            string[] paths = path.Split('/');
            string fullfilepath = GetPersistentFilePath(); //文件完整保存路径
            byte type = 0;

            string filename = paths[paths.Length - 1]; //获取文件名
            // IndexOf matches ".png" anywhere in the file name, not only at the end.
            if (filename.IndexOf(".png") >= 0)
            {
                type = 1;
            }
            else if (filename.IndexOf(".jpg") >= 0)
            {
                type = 2;
            }
            else
            {
                return;
            }
            try
            {
                //创建文件夹
                for (int i = 0; i < paths.Length - 1; i++)
                {
                    fullfilepath += paths[i] + "/";
                    if (!Directory.Exists(fullfilepath))
                    {
                        Directory.CreateDirectory(fullfilepath);
                    }
                }


                switch (type)
                {
                    case 1:
                        byte[] pngData = texture.EncodeToPNG();
                        File.WriteAllBytes(fullfilepath + filename, pngData);
                        break;
                    case 2:
                        byte[] jpgData = texture.EncodeToJPG();
                        File.WriteAllBytes(fullfilepath + filename, jpgData);
                        break;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        // 采用www的方式加载指定图片    
        public static IEnumerator LoadTextureByWWW(string WebPath, GameObject parent, string SavePath = "")
        {
            WWW www = new WWW(WebPath + SavePath);
            yield return www;

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                try
                {
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    parent.GetComponent<Image>().sprite = sprite;

                    // With the default empty SavePath the image is only shown and not saved.
                    if (SavePath.Length > 0)
                    {
                        SaveImage(SavePath, texture);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            www.Dispose();
        }

        //取本地游戏资源路径：只读
        public static string GetStreamingFilePath()
        {
            string filePath = "file://" + Application.streamingAssetsPath + "/";
            if (Application.platform == RuntimePlatform.Android)
            {
                filePath = Application.streamingAssetsPath + "/";
            }
            return filePath;
        }
        //取本地持久化资源路径：读写
        public static string GetPersistentFilePath()
        {
            string filePath = Application.persistentDataPath + "/";
            return filePath;
        }
    }
}
