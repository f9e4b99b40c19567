// Stand-in for Unity's engine (UnityEngine.CoreModule, AssetBundleModule, UNet and Addressables): plain objects, no frame loop, no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// This stub only tests for a null reference. Unity also treats destroyed objects as false.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            original.CopyInto(copy, parent);
            return copy;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get; }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        internal void CopyInto(GameObject copy, Transform parent)
        {
            copy.transform.parent = parent;
            copy.transform.localScale = transform.localScale;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            foreach (Component component in components.Where(component => !(component is Transform)))
            {
                Component componentCopy = component.Copy();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CopyInto(new GameObject(child.name), copy.transform);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 localPosition { get; set; }

        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value) value.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Rotate(Vector3 eulers)
        {
            // The stub adds each axis to the stored angles, with no rotation composition and no
            // wrapping into 0–360. Unity composes the rotation and reports normalized angles.
            localEulerAngles = new Vector3(localEulerAngles.x + eulers.x, localEulerAngles.y + eulers.y, localEulerAngles.z + eulers.z);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// The stub runs the whole iterator at once and ignores what it yields, such as
        /// WaitForFixedUpdate. Unity resumes the coroutine over later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }
    }

    public class WaitForFixedUpdate
    {
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x}, {y}, {z})");
        }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

        public Material material
        {
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AssetBundle : Object
    {
        string[] assetNames;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The stub reads the file as a plain list of asset names and returns an already
            // finished request, with a null bundle if the file is missing.
            return new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? new AssetBundle { assetNames = File.ReadAllLines(path) } : null };
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            // The stub ignores T. Only listed ".prefab" names give an asset, which is a fresh
            // GameObject with only a MeshRenderer; any other name gives a null asset.
            if (!assetNames.Contains(name) || Path.GetExtension(name) != ".prefab") return new AssetBundleRequest();
            GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(name));
            prefab.AddComponent<MeshRenderer>();
            return new AssetBundleRequest { asset = prefab };
        }
    }

    public class AssetBundleCreateRequest
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest
    {
        public Object asset { get; internal set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static ResourceManagement.AsyncOperations.AsyncOperationHandle<T> LoadAssetAsync<T>(string key) where T : Object, new()
        {
            // The stub loads nothing and returns a new T named after the key's file name without
            // its extension.
            return new ResourceManagement.AsyncOperations.AsyncOperationHandle<T>(new T { name = System.IO.Path.GetFileNameWithoutExtension(key) });
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
