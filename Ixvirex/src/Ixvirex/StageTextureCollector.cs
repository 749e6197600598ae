/*
 * Holds, as an asset, a scene's ID, light probe and lightmap paths, texture paths and camera clear
 * colour, and lets a scene object reference one such asset alongside an ID.
 */
using System;
using UnityEngine;
namespace Ixvirex
{
    public class SceneInfo : ScriptableObject
    {
        [Serializable]
        public class csLightmap
        {
            //使用String来存储Lightmap的实际路径, 以便在构建包裹的时候, 能根据路径去拷贝出相应的内容
            public string Far;
            public string Near;
        }

        public string SceneID;
        public string LightProbes;
        public csLightmap[] LightmapArray;
        public string[] TextureArray;

        public Color CameraClearColor = Color.black;
    }

    public class StageTextureCollector : MonoBehaviour
    {
        public string SceneID;
        public SceneInfo Info;
    }
}
