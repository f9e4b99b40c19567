// Stand-in for the host: BepInEx loads the plugin, then the game spawns bodies and Unity starts their models.
using RoR2;
using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Runs the plugin's Awake once, then for each argument builds a model and calls its Start
        /// so any hooks added in Awake run. It prints the body name, every "catears(Clone)"
        /// transform found anywhere under the model with its placement and material, and how many
        /// renderer infos the model ends with.
        /// </summary>
        public static void Main(string[] args)
        {
            new GameObject("BepInEx_Manager").AddComponent<Commeowndo.Commeowndo>().Awake();
            foreach (string arg in args)
            {
                CharacterModel model = Spawn(arg);
                model.Start();
                Console.WriteLine(model.body ? model.body.name : "no body");
                foreach (Transform ears in model.gameObject.GetComponentsInChildren<Transform>().Where(child => child.name == "catears(Clone)"))
                {
                    Console.WriteLine($"  cat ears on {ears.parent.name}: position {ears.localPosition}, scale {ears.localScale}, rotation {ears.localEulerAngles}, material {ears.gameObject.GetComponent<MeshRenderer>().sharedMaterial.name}");
                }
                Console.WriteLine($"  baseRendererInfos: {model.baseRendererInfos.Length}");
            }
        }

        /// <summary>
        /// The argument is "Body:path". The text before the colon names the body; empty text gives
        /// a model with no body. The path is dot-separated child indices leading from the model
        /// root down to the head bone. An argument without a colon throws on bodyAndBones[1], and a
        /// non-numeric index throws in int.Parse.
        /// </summary>
        public static CharacterModel Spawn(string arg)
        {
            string[] bodyAndBones = arg.Split(':');
            GameObject model = new GameObject("mdl" + bodyAndBones[0]);
            Transform bone = model.transform;
            foreach (int index in bodyAndBones[1].Split('.').Select(int.Parse))
            {
                // Pads the current bone with placeholder "bone" children until the index exists.
                // For "X:3" the empty root gets four children, and the fourth one becomes the
                // head.
                while (bone.childCount <= index)
                {
                    new GameObject("bone").transform.parent = bone;
                }
                bone = bone.GetChild(index);
            }
            // Only the bone at the end of the path is named "head", so the placeholder bones
            // around it never match that name.
            bone.name = "head";
            MeshRenderer renderer = model.AddComponent<MeshRenderer>();
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            // Starts the model with one renderer info for its own renderer. The tests rely on this
            // entry staying first.
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.sharedMaterial } };
            // With no body set, Main prints "no body" and the ":0" test case covers a bodiless
            // model.
            if (bodyAndBones[0] != "")
            {
                // Instantiate returns an unparented copy named with "(Clone)" appended, so Main
                // prints for example "CommandoBody(Clone)". The body is not attached under the
                // model.
                characterModel.body = GameObject.Instantiate(new GameObject(bodyAndBones[0]), null).AddComponent<CharacterBody>();
            }
            return characterModel;
        }
    }
}
