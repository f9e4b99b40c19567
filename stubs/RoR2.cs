// Stand-in for Risk of Rain 2's assembly (RoR2.dll): a body, and a model whose Start runs through its MMHOOK hooks.
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
    }

    public class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos;

        public void Start()
        {
            On.RoR2.CharacterModel.Run(self => { }, this);
        }

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public bool hideOnDeath;
        }
    }
}
