/*
 * Holds one map section's transform, buttons, goddess object, collider and background textures,
 * and lays them out. SetResize gives every background texture, every unlock texture and the
 * collider one width and one scaled height, then scales the button parent. The getters return null
 * when their array is null or the index is at or past its length.
 */
using UnityEngine;
using System.Linq;

namespace RailMap {
    public class MapRoot : MonoBehaviour {
        [SerializeField]
        private Transform m_transform;
        [SerializeField]
        private Transform m_parentButton;
        [SerializeField]
        private GameObject[] m_buttons;
        [SerializeField]
        private GameObject m_goddess;
        [SerializeField]
        private BoxCollider m_collider;
        [SerializeField]
        private UITexture[] m_backgrounds;
        [SerializeField]
        private UITexture[] m_backgroundUnlocks;

        public GameObject GetObjects(int index) {
            if (m_buttons == null || m_buttons.Length <= index) { return null; }
            return m_buttons[index];
        }

        public void SetPosition(Vector2 position) {
            m_transform.localPosition = position;
        }

        public void SetResize(float scale) {
            // The height is the first background's current height times RootViewController.br,
            // truncated to int; e.g. 1000 × 1.2 gives 1200. The first texture is resized below, so
            // a later call starts from the new height.
            int getHeight = (int)(m_backgrounds[0].height * RootViewController.br);
            foreach (UITexture _texture in m_backgrounds) {
                _texture.SetDimensions(RootViewController.fw, getHeight);
            }
            // Unlock textures are optional, and a null array is skipped.
            if (m_backgroundUnlocks != null) {
                foreach (UITexture _texture in m_backgroundUnlocks) {
                    _texture.SetDimensions(RootViewController.fw, getHeight);
                }
            }
            m_collider.size = new Vector2(RootViewController.fw, getHeight);
            m_parentButton.transform.localScale = new Vector2(scale, scale);   
        }

        public int GetHeight() {
            // This sums current heights, so after SetResize it reflects the resized values.
            return m_backgrounds.Select(_texture => _texture.height).Sum();
        }

        public GameObject GetGoddess() {
            return m_goddess;
        }

        public UITexture GetBackgroundTexture(int index = 0) {
            if(m_backgrounds == null || m_backgrounds.Length <= index) { return null; }
            return m_backgrounds[index];
        }

        public UITexture GetBackgroundUnlockTexture(int index = 0) {
            if (m_backgroundUnlocks == null || m_backgroundUnlocks.Length <= index) { return null; }
            return m_backgroundUnlocks[index];
        }
    }
}
