// Stand-in for UnityEngine.UI graphics: Graphic, Image, GraphicRaycaster, GridLayoutGroup (state only, nothing is drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private bool _raycastTarget = true;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        public virtual bool raycastTarget
        {
            get => _raycastTarget;
            set => _raycastTarget = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // The object under the pointer, set by the player's `hover` (no geometry is tested).
        public static GameObject Hovered;

        // Appends the hovered object first (topmost), then its parents that carry a raycast-target Graphic.
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (Hovered == null || !Hovered.activeInHierarchy)
                return;
            // The hovered object goes in even when it has no Graphic or its raycastTarget is off,
            // whereas Unity's GraphicRaycaster reports only Graphics that are raycast targets.
            resultAppendList.Add(new RaycastResult { gameObject = Hovered });
            for (Transform t = Hovered.transform.parent; t != null; t = t.parent)
            {
                Graphic graphic = t.GetComponent<Graphic>();
                if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget)
                    resultAppendList.Add(new RaycastResult { gameObject = t.gameObject });
            }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 _spacing;

        public Vector2 cellSize
        {
            get => _cellSize;
            set => _cellSize = value;
        }

        public Vector2 spacing
        {
            get => _spacing;
            set => _spacing = value;
        }
    }
}
