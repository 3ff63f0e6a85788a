// Framework replacement: small working stand-in of the framework's asset and scene managers and async operations (not the real framework).
using System;
using NeonPlay.State;
using UnityEngine;

namespace NeonPlay.AssetManagement
{
    // Loads by name from the engine's asset store; every load completes at once.
    public class AssetManager : Manager
    {
        public interface IHandle
        {
            bool IsComplete { get; }
        }

        // Counts its pending loads and incomplete child groups; completes its operation when that count drops to zero.
        private sealed class LoadGroup : IHandle
        {
            private readonly DefaultAsynchronousOperation operation;
            private readonly LoadGroup parent;
            private int pending;

            public LoadGroup(DefaultAsynchronousOperation operation, LoadGroup parent)
            {
                this.operation = operation;
                this.parent = parent;
            }

            public bool IsComplete => pending == 0;

            public void BeginLoad()
            {
                if (pending++ == 0 && parent != null)
                {
                    parent.BeginLoad();
                }
            }

            public void EndLoad()
            {
                if (--pending == 0)
                {
                    operation?.Complete();
                    parent?.EndLoad();
                }
            }
        }

        public IHandle CreateAssetLoadGroup(DefaultAsynchronousOperation operation, IHandle parentHandle)
        {
            return new LoadGroup(operation, AsGroup(parentHandle));
        }

        public void LoadAsset(string assetName, DefaultAsynchronousOperation<GameObject> operation, IHandle parentHandle)
        {
            GameObject asset = Resources.Load<GameObject>(assetName);
            if (asset == null)
            {
                throw new InvalidOperationException("Asset '" + assetName + "' is not in the asset store (register it with Resources.Add).");
            }
            LoadGroup group = AsGroup(parentHandle);
            group?.BeginLoad();
            operation.Complete(asset);
            group?.EndLoad();
        }

        private static LoadGroup AsGroup(IHandle handle)
        {
            return (LoadGroup)handle;
        }
    }

    // Wraps the engine's active scene; its root objects are read afresh each time.
    public class SceneManager : Manager
    {
        private sealed class EngineScene : IScene
        {
            public GameObject[] RootGameObjectList
                => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
        }

        public IScene ActiveScene { get; } = new EngineScene();
    }
}

namespace NeonPlay.State
{
    public class DefaultAsynchronousOperation
    {
        public Action completionAction;

        public void Complete() => completionAction?.Invoke();
    }

    public class DefaultAsynchronousOperation<T>
    {
        public Action<T> completionAction;

        public void Complete(T result) => completionAction?.Invoke(result);
    }
}
