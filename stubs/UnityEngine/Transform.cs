// Engine stand-in: plain replacement of the engine's Transform hierarchy (not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // World pose follows the parent chain: position = parent.position + parent.rotation * localPosition.
    // Scale is stored but not applied to positions.
    public class Transform : Component
    {
        [SerializeField]
        private Vector3 localPositionValue;
        [SerializeField]
        private Quaternion localRotationValue = Quaternion.identity;
        [SerializeField]
        private Vector3 localScaleValue = Vector3.one;

        internal Transform parentTransform;
        internal readonly List<Transform> childList = new List<Transform>();

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPositionValue : parentTransform.position + parentTransform.rotation * localPositionValue;
            set => localPositionValue = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform current = this; current is not null; current = current.parentTransform)
            {
                if (ReferenceEquals(current, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform))
            {
                return;
            }
            if (parent is not null && parent.IsChildOf(this))
            {
                throw new InvalidOperationException($"Cannot parent '{name}' under its own descendant '{parent.name}'.");
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;

            parentTransform?.childList.Remove(this);
            parentTransform = parent;
            parent?.childList.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (parent is not null && parent.gameObject.isAsset)
            {
                Resources.MarkAsset(gameObject);
            }
            PlayerLoop.ActivityChanged(gameObject, wasActive);
        }
    }

    /// <summary>
    /// RectTransform adds nothing to Transform in this stub, unlike Unity, which gives it anchors,
    /// pivot and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
