/*
 * Gives several playable bodies and allied units a pair of cat ears at runtime. The ears prefab
 * comes from a bundle next to the plugin, and the material comes from a game addressable. Awake
 * loads both and hooks CharacterModel.Start, so every character model that starts also runs
 * AddCatEars a fixed update later. AddCatEars matches the body's clone name, parents a copy of the
 * ears to one bone, sets its local placement, and appends its renderers to the model's base
 * renderer list.
 */
using BepInEx;
using RoR2;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace Commeowndo
{
    /// <summary>
    /// The BepInEx attribute gives the plugin its ID, display name and version; BepInEx reads it to
    /// load this class as a plugin component.
    /// </summary>
    [BepInPlugin("com.garsavo.Commeowndo", "Commeowndo", "1.0.0")]
    public class Commeowndo : BaseUnityPlugin
    {
        /// <summary>
        /// Holds the bundle load request after Awake; the ears prefab is read through its
        /// assetBundle property.
        /// </summary>
        public AssetBundleCreateRequest commeowndoAssets;
        /// <summary>
        /// The field initializer runs when the plugin component is constructed, before Awake, and
        /// WaitForCompletion blocks until the material has loaded. Every ears copy gets this
        /// material.
        /// </summary>
        Material hatMat = Addressables.LoadAssetAsync<Material>("RoR2/Base/Commando/matCommandoDualies.mat").WaitForCompletion();
        /// <summary>
        /// The template prefab that each branch of AddCatEars instantiates; the local variables
        /// named catEars in those branches are the copies, so this.catEars is the template.
        /// </summary>
        GameObject catEars;
        /// <summary>
        /// Must finish before any CharacterModel starts: the hook is added last, so AddCatEars
        /// never runs with catEars unset.
        /// </summary>
        public void Awake()
        {
            // The bundle file is looked for in the same folder as the plugin DLL. Reading
            // assetBundle on the request below forces the async load to complete, so the load is
            // in effect synchronous.
            commeowndoAssets = AssetBundle.LoadFromFileAsync(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Info.Location), "commeowndo.bundle"));
            // Reading .asset on the async request likewise waits for the load. The "as GameObject"
            // cast yields null when the asset is missing or of another type, and a null template
            // would make Instantiate throw later.
            catEars = commeowndoAssets.assetBundle.LoadAssetAsync<GameObject>("assets/catears.prefab").asset as GameObject;
            // Adds the hook for all CharacterModels, enemies included; AddCatEars filters them by
            // body name.
            On.RoR2.CharacterModel.Start += CharacterModel_Start;
        }

        /// <summary>
        /// Runs in place of CharacterModel.Start for every model instance.
        /// </summary>
        private void CharacterModel_Start(On.RoR2.CharacterModel.orig_Start orig, RoR2.CharacterModel self)
        {
            // The game's own Start runs first, so the model's setup is done before the ears
            // coroutine is queued.
            orig.Invoke(self);
            // The coroutine runs on the model's own MonoBehaviour, so it stops if that model is
            // destroyed or disabled before it resumes.
            self.StartCoroutine(AddCatEars(self));
        }

        /// <summary>
        /// Each if block repeats one pattern for one body: instantiate the ears under a bone found
        /// by a fixed child-index path, set local scale, position and tilt, apply hatMat, and
        /// register the new renderers. The names are all distinct, so at most one block runs per
        /// call.
        /// </summary>
        System.Collections.IEnumerator AddCatEars(RoR2.CharacterModel model)
        {
            // Everything below runs only after the next fixed update, so model.body and the bone
            // hierarchy are read at that later point rather than during Start.
            yield return new WaitForFixedUpdate();
            // Unity's bool conversion treats a missing or destroyed body as false. Every branch
            // below reads model.body.name, so this early exit keeps those reads valid.
            if (!model.body) yield break;
            // The match is exact and includes the "(Clone)" suffix Unity adds to instantiated
            // objects, so any other name, spelling or casing gets no ears.
            if (model.body.name == "CommandoBody(Clone)")
            {
                // The index path depends on the exact child order of the Commando model; if any
                // index is out of range, GetChild throws and the coroutine ends without adding
                // ears. Instantiate with a parent keeps the prefab's local transform relative to
                // that bone, and the lines below then overwrite it.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                // Scale and position are in the parent bone's local space, so they only make sense
                // for this bone and differ between branches.
                catEars.transform.localScale = new Vector3(2.5f, 4, 2.5f);
                catEars.transform.localPosition = new Vector3(0, -5, -1.5f);
                // Rotate defaults to Space.Self, so this adds a 15 degree turn about local X to
                // the prefab's rotation rather than setting an absolute angle.
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                // Needs a MeshRenderer on the ears root; GetComponent would return null otherwise
                // and this line would throw. Setting .material gives this copy its own material
                // instance.
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                // baseRendererInfos is an array, so it is copied to a list, extended, and written
                // back. For example, a model with 5 entries and ears with 1 renderer ends with 6.
                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                // Gets the Renderer on the root as well as on its active children; inactive
                // children are skipped by this overload.
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                // Replacing the array is what makes the model see the new entries; changing the
                // list alone would not.
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            // Railgunner uses the same steps with its own bone path and smaller placement values.
            if (model.body.name == "RailgunnerBody(Clone)")
            {
                // A different seven-step index path, since the Railgunner rig's hierarchy differs
                // from Commando's.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(5).GetChild(0).GetChild(0).GetChild(2).GetChild(1).GetChild(2).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.5f, 2.9f, 2f);
                catEars.transform.localPosition = new Vector3(0, -3.674f, -1.1f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "MageBody(Clone)")
            {
                // The Mage branch shares Railgunner's scale and position values, but its bone path
                // is its own.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(3).GetChild(0).GetChild(2).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.5f, 2.9f, 2f);
                catEars.transform.localPosition = new Vector3(0, -3.674f, -1.1f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "HuntressBody(Clone)")
            {
                // Huntress attaches to a bone six levels down, with a slightly wider scale and a
                // higher position than Railgunner.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(2).GetChild(3).GetChild(0).GetChild(2).GetChild(0).GetChild(1));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.6f, 2.9f, 2f);
                catEars.transform.localPosition = new Vector3(0, -3.55f, -1.1f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "Bandit2Body(Clone)")
            {
                // The Bandit2 path starts at child 4 of the model root.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(4).GetChild(2).GetChild(0).GetChild(6).GetChild(0).GetChild(2));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.7f, 2.9f, 2f);
                catEars.transform.localPosition = new Vector3(0, -3.68f, -1.05f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "CrocoBody(Clone)")
            {
                // Croco uses the deepest path of all the branches, at nine levels.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(5).GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                // The values here (scale 15, rotation 270/180/0) differ by an order of magnitude
                // from the humanoid branches because they are in this bone's local space.
                catEars.transform.localScale = new Vector3(15, 15, 15);
                catEars.transform.localPosition = new Vector3(0, 1, -19.2f);
                catEars.transform.Rotate(new Vector3(270, 180, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "BeetleGuardAllyBody(Clone)")
            {
                // The BeetleGuardAlly branch follows the same steps as the Croco one, with a large
                // scale, a 270/180/0 rotation and a five-level path of first children.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(15, 19, 19);
                catEars.transform.localPosition = new Vector3(0, 0.54f, -25.4f);
                catEars.transform.Rotate(new Vector3(270, 180, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "MinorConstructOnKillBody(Clone)")
            {
                // MinorConstructOnKill attaches four levels down, with its own scale and offset.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(4).GetChild(0).GetChild(0).GetChild(2));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(4, 6, 6);
                catEars.transform.localPosition = new Vector3(0, -7.64f, -2.1f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "EngiBody(Clone)")
            {
                // Engi's ears go on a bone five levels down; its turret bodies get separate
                // branches below.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(3).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(2.4f, 3.7f, 2.4f);
                catEars.transform.localPosition = new Vector3(0, -4.21f, -1.3f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "EngiWalkerTurretBody(Clone)")
            {
                // EngiWalkerTurretBody and EngiTurretBody use the same child path and scale and
                // differ only in Y offset, -9.2 here against -9.8 below.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(1).GetChild(0).GetChild(4).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(8, 8, 6);
                catEars.transform.localPosition = new Vector3(0, -9.2f, -3.2f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "EngiTurretBody(Clone)")
            {
                // The same index path as the walker turret, so both rigs must keep that child
                // order for the lookup to succeed.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(1).GetChild(0).GetChild(4).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(8, 8, 6);
                catEars.transform.localPosition = new Vector3(0, -9.8f, -3.2f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "MercBody(Clone)")
            {
                // Merc uses the same first four indices as Mage and Engi (0, 2, 0, 3) before its
                // path diverges.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(3).GetChild(0).GetChild(3).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.8f, 2.8f, 2f);
                catEars.transform.localPosition = new Vector3(0, -3.5f, -1);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "VoidSurvivorBody(Clone)")
            {
                // VoidSurvivor's path starts at child 7, so the model root must have at least
                // eight children.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(7).GetChild(0).GetChild(0).GetChild(1).GetChild(2).GetChild(2).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(2, 4, 2.5f);
                catEars.transform.localPosition = new Vector3(0, -5.17f, -1.5f);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
            if (model.body.name == "LoaderBody(Clone)")
            {
                // Loader's placement values are close to Merc's, but its bone path starts under
                // child 0 three times.
                GameObject catEars = GameObject.Instantiate(this.catEars, model.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(5).GetChild(0).GetChild(3).GetChild(0));
                catEars.AddComponent(typeof(NetworkIdentity));
                catEars.transform.localScale = new Vector3(1.9f, 2.8f, 2.5f);
                catEars.transform.localPosition = new Vector3(0, -3.5f, -1);
                catEars.transform.Rotate(new Vector3(15, 0, 0));
                catEars.GetComponent<MeshRenderer>().material = hatMat;

                List<RoR2.CharacterModel.RendererInfo> rendererInfos = model.baseRendererInfos.ToList();
                Renderer[] partRenderers = catEars.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in partRenderers)
                {
                    rendererInfos.Add(new RoR2.CharacterModel.RendererInfo() { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = r.shadowCastingMode, hideOnDeath = false, ignoreOverlays = false });
                }
                model.baseRendererInfos = rendererInfos.ToArray();
            }
        }
    }
}
