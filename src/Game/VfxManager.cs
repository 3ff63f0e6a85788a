/*
 * Keeps a fixed pool of inactive copies for each effect type, parked under this manager.
 * OnLoadSceneAssets asks the AssetManager for one prefab per type, and each load's completion
 * callback builds that type's pool; until then GetVfxInstance gives null for the type.
 * GetVfxInstance first reclaims finished copies, then activates and plays the first free one. A
 * copy is busy only while it is in copiesInUse, a list shared by all types, and
 * ReturnVfxToOriginalParent and ResetAllVfx clear that mark.
 */
using System;
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.Collections.Generic;
using NeonPlay.State;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Loads one prefab per effect type and keeps a pool of inactive copies under this manager.
    /// A copy in use goes back to the pool once its particle systems have ended or it is no longer
    /// shown.
    /// </summary>
    public abstract class VfxManager<TVfxType> : Manager where TVfxType : struct, Enum
    {
        /// <summary>
        /// The pool never grows: when all 20 copies of a type are busy and still playing,
        /// GetVfxInstance gives null.
        /// </summary>
        private const int copiesOfEachVfx = 20;

        /// <summary>
        /// A type gets an entry only when its prefab load completes, and that entry keeps a later
        /// scene load from loading the type again.
        /// </summary>
        private Dictionary<TVfxType, List<GameObject>> vfxCopies = new Dictionary<TVfxType, List<GameObject>>();
        private List<GameObject> copiesInUse = new List<GameObject>();

        /// <summary>
        /// Types that have no effect of their own, such as a Nothing entry, load no prefab.
        /// </summary>
        protected virtual bool HasVfx(TVfxType vfxType)
        {
            return true;
        }

        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            base.OnLoadSceneAssets(parentHandle);

            foreach (TVfxType vfxType in Enum.GetValues(typeof(TVfxType)))
            {
                if (!HasVfx(vfxType) || vfxCopies.ContainsKey(vfxType))
                    continue;

                // A fresh local on each pass, so each completion callback builds the pool for its
                // own type.
                TVfxType loadedType = vfxType;
                DefaultAsynchronousOperation<GameObject> operation = new DefaultAsynchronousOperation<GameObject>();
                operation.completionAction += delegate(GameObject loadedGameObject)
                {
                    CreateCopies(loadedType, loadedGameObject);
                };
                // The asset is looked up by the enum value's name, for example ExplosionSmall.
                Initialiser.GetManager<AssetManager>().LoadAsset(vfxType.ToString(), operation, parentHandle);
            }
        }

        private void CreateCopies(TVfxType vfxType, GameObject template)
        {
            List<GameObject> copies = new List<GameObject>();
            for (int i = 0; i < copiesOfEachVfx; i++)
            {
                GameObject copy = UnityEngine.Object.Instantiate(template);
                copy.name = template.name + i;
                copies.Add(copy);
                // Each new copy ends up stopped, inactive and at the manager's origin. It is not
                // yet in copiesInUse, so the Remove there does nothing.
                ReturnVfxToOriginalParent(copy);
            }
            vfxCopies.Add(vfxType, copies);
        }

        /// <summary>
        /// Activates and plays a free copy, or returns null when every copy is in use.
        /// </summary>
        public GameObject GetVfxInstance(TVfxType vfxType)
        {
            List<GameObject> copies;
            if (!vfxCopies.TryGetValue(vfxType, out copies))
                return null;

            foreach (GameObject copy in copies)
            {
                // A busy copy is reclaimed once it has been deactivated or all its particle
                // systems have ended, so one-shot effects free themselves without the caller
                // returning them.
                if (copiesInUse.Contains(copy) && (!copy.activeInHierarchy || !IsAnyParticleSystemAlive(copy)))
                    ReturnVfxToOriginalParent(copy);
            }

            foreach (GameObject copy in copies)
            {
                if (!copiesInUse.Contains(copy))
                {
                    copiesInUse.Add(copy);
                    copy.SetActive(true);
                    PlayAllParticleSystems(copy.GetComponentsInChildren<ParticleSystem>(true));
                    return copy;
                }
            }

            // Every copy of this type is busy and still playing.
            return null;
        }

        public void ReturnVfxToOriginalParent(GameObject vfxObject)
        {
            foreach (ParticleSystem particleSystem in vfxObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                particleSystem.Stop(true);
            }
            vfxObject.SetActive(false);
            // Reparenting with worldPositionStays false and then zeroing the local position undoes
            // wherever a caller attached the copy.
            vfxObject.transform.SetParent(transform, false);
            vfxObject.transform.localPosition = Vector3.zero;
            copiesInUse.Remove(vfxObject);
        }

        public void ResetAllVfx()
        {
            // Iterates a snapshot because each return removes the entry from copiesInUse.
            foreach (GameObject copy in copiesInUse.ToArray())
            {
                ReturnVfxToOriginalParent(copy);
            }
        }

        public static void PlayAllParticleSystems(System.Collections.Generic.IEnumerable<ParticleSystem> particleSystems)
        {
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Play();
            }
        }

        public static void PauseAllParticleSystems(System.Collections.Generic.IEnumerable<ParticleSystem> particleSystems)
        {
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.Pause();
            }
        }

        private static bool IsAnyParticleSystemAlive(GameObject vfxObject)
        {
            // With no particle systems at all this gives false, so such a copy is reclaimed at the
            // next request for its type.
            foreach (ParticleSystem particleSystem in vfxObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (particleSystem.IsAlive())
                    return true;
            }
            return false;
        }
    }
}
