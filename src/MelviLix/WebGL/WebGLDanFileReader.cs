/*
 * Reads a file's text from a URL-style path by yielding a WWW request inside a coroutine, then
 * stores the text in ReadResult and invokes the callback.
 */
using System;
using System.Collections;
using UnityEngine;
namespace MelviLix.WebGL
{
    /// <summary>使用WWW协程读取</summary>
    public class WebGLDanFileReader
    {
        /// <summary>string路径 示例"jar:file://" + Application.dataPath + "!/assets/" + "/text.dan",</summary>
        public string PartPath;

        public string ReadResult { get; private set; }
        public WebGLDanFileReader(string partPath) 
        {
            PartPath = partPath;
        }
        /// <summary>
		/// 协程读取
		/// </summary>
		public IEnumerator ReadCoroutine(Action callback)
        {
            using WWW www_readFile = new WWW(PartPath);
            yield return www_readFile;
            // On error ReadResult keeps its previous value (null if never read), yet the callback
            // still runs, so callers must check the result themselves.
            if (www_readFile.error == null)
            {
                ReadResult = www_readFile.text;
            }
            else
            {
                Debug.Log("读取文件失败：" + www_readFile.error);
            }
            if (callback != null)
                callback();
        }
    }
}
