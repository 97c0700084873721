/*
 * Singleton holding a world-space box that other code tests positions against or clamps them into.
 * Contains returns false, and ClampToBounds returns its input unchanged, when no instance exists.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class MapBounds : SingletonBehaviour<MapBounds>
    {
        [SerializeField]
        public Bounds _bounds;

        public float Border = 1f;

        public static bool Contains(Vector3 worldPosition)
        {
            MapBounds instance = s_instance as MapBounds;
            if(instance != null)
            {
                return instance._bounds.Contains(worldPosition);
            }
            return false;
        }

        public static Vector3 ClampToBounds(Vector3 worldPosition)
        {
            MapBounds instance = s_instance as MapBounds;
            if(instance != null)
            {
                return instance._bounds.ClosestPoint(worldPosition);
            }
            return worldPosition;
        }

        public static void UpdateBounds(float minX, float minY, float maxX, float maxY)
        {
            MapBounds instance = s_instance as MapBounds;
            if(instance != null)
            {
                instance.ImplUpdateBounds(minX, minY, maxX, maxY);
            }
        }

        protected override void Initialize()
        {
            // The serialized box is widened by Border on x and y before Border is raised to at
            // least 1, so this first widening uses the inspector value.
            ImplUpdateBounds(_bounds.min.x, _bounds.min.y, _bounds.max.x, _bounds.max.y);
            Border = Mathf.Max(Border, 1f);
        }

        void ImplUpdateBounds(float minX, float minY, float maxX, float maxY)
        {
            // Each call widens the given edges by Border and keeps the z extent: minX 0 and maxX
            // 10 with Border 1 give -1 to 11.
            _bounds.SetMinMax(new Vector3(minX - Border, minY - Border, _bounds.min.z), new Vector3(maxX + Border, maxY + Border, _bounds.max.z));
        }
    }
}
