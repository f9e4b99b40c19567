/*
 * Drives the Program host to check that starting a Commando or Croco model attaches exactly one
 * cat-ears object to the head bone. The tests check its placement and material, and that its
 * renderer is appended as a second renderer info. Lemurian and bodiless models must keep their
 * renderer-info array untouched. The plugin's Awake runs once, in the static constructor, before
 * any test in the class.
 */
using Example;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Commeowndo.Tests
{
    public class CatEarsTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used, so every case shares the
        /// single Awake call.
        /// </summary>
        static CatEarsTests()
        {
            new GameObject("BepInEx_Manager").AddComponent<Commeowndo>().Awake();
        }

        [Theory]
        [InlineData("CommandoBody:0.0.0.3.0.0", 2.5f, 4, 2.5f, 0, -5, -1.5f, 15, 0, 0)]
        [InlineData("CrocoBody:5.0.0.2.0.2.0.0.0", 15, 15, 15, 0, 1, -19.2f, 270, 180, 0)]
        public void ListedBodyGetsCatEarsOnItsHead(string body, float scaleX, float scaleY, float scaleZ, float positionX, float positionY, float positionZ, float rotationX, float rotationY, float rotationZ)
        {
            CharacterModel model = Program.Spawn(body);
            MeshRenderer ownRenderer = model.gameObject.GetComponent<MeshRenderer>();

            model.Start();

            // The ears are found by their NetworkIdentity component. Assert.Single fails if the
            // hook attached none, or attached more than one anywhere under the model.
            GameObject ears = Assert.Single(model.gameObject.GetComponentsInChildren<NetworkIdentity>()).gameObject;
            Assert.Equal("catears(Clone)", ears.name);
            Assert.Equal("head", ears.transform.parent.name);
            Assert.Equal(new Vector3(scaleX, scaleY, scaleZ), ears.transform.localScale);
            Assert.Equal(new Vector3(positionX, positionY, positionZ), ears.transform.localPosition);
            Assert.Equal(new Vector3(rotationX, rotationY, rotationZ), ears.transform.localEulerAngles);
            MeshRenderer earsRenderer = ears.GetComponent<MeshRenderer>();
            Assert.Equal("matCommandoDualies", earsRenderer.sharedMaterial.name);
            // The model's own renderer stays at index 0 and the ears are appended at index 1. The
            // default material of that entry must be the very same Material object the ears render
            // with.
            Assert.Equal(2, model.baseRendererInfos.Length);
            Assert.Same(ownRenderer, model.baseRendererInfos[0].renderer);
            Assert.Same(earsRenderer, model.baseRendererInfos[1].renderer);
            Assert.Same(earsRenderer.sharedMaterial, model.baseRendererInfos[1].defaultMaterial);
            Assert.False(model.baseRendererInfos[1].hideOnDeath);
            Assert.False(model.baseRendererInfos[1].ignoreOverlays);
        }

        [Theory]
        [InlineData("LemurianBody:0")]
        [InlineData(":0")]
        public void OtherModelIsLeftAsItWas(string body)
        {
            CharacterModel model = Program.Spawn(body);
            CharacterModel.RendererInfo[] rendererInfos = model.baseRendererInfos;

            model.Start();

            Assert.Empty(model.gameObject.GetComponentsInChildren<NetworkIdentity>());
            // Assert.Same checks the array reference itself, so even replacing the array with an
            // equal copy would fail the test.
            Assert.Same(rendererInfos, model.baseRendererInfos);
        }
    }
}
