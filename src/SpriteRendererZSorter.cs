using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SpriteRendererZSorter: Manages z-ordering of sprites to ensure proper depth sorting.
/// Automatically arranges multiple sprite renderers with sequential Z positions to avoid overlap.
/// Supports batching detection by grouping renderers with the same texture.
/// Can sort always or only when selected in editor.
/// </summary>
public class SpriteRendererZSorter : MonoBehaviour
{
    public bool alwaysSort;
    public float startOrder;
    public float zSpace = -0.01f;

    /// <summary>
    /// Performs the sorting algorithm to arrange all child renderers with sequential Z positions.
    /// First groups renderers by texture to preserve batching, then assigns incremental Z values.
    /// </summary>
    private void updateSort()
    {
        List<Renderer> sortedList = new List<Renderer>();

        // Collect all renderers from children and their descendants
        List<Renderer> list = new List<Renderer>();
        list.AddRange(this.GetComponentsInChildren<Renderer>(true));

        // Sort renderers by texture to preserve GPU batching
        while (list.Count > 0)
        {
            Renderer renderer = list[0];
            list.RemoveAt(0);
            sortedList.Add(renderer);
            for (int i = 0; i < list.Count; i++)
            {
                // A same-texture renderer is only pulled forward if it overlaps none of the
                // renderers still ahead of it in the remaining list.
                if (isSameBatch(list[i], renderer) == true
                    && isTargetIntersectAnyRenderer(list, i) == false)
                {
                    Renderer targetRenderer = list[i];
                    list.RemoveAt(i);
                    sortedList.Add(targetRenderer);
                    // Step back because RemoveAt shifted the next renderer into slot i.
                    i--;
                }
            }
        }

        // Assign sequential Z positions to each renderer
        float startOrder = this.startOrder;
        for (int i = 0; i < sortedList.Count; i++)
        {
            Vector3 position = sortedList[i].transform.position;
            // Z is relative to this object, so with startOrder 0 and zSpace -0.01 the first three
            // children sit at z+0, z-0.01 and z-0.02.
            position.z = this.transform.position.z + startOrder;
            sortedList[i].transform.position = position;
            startOrder += this.zSpace;
        }
    }

    /// <summary>
    /// Determines if two renderers use the same texture for batching optimization.
    /// </summary>
    private bool isSameBatch(Renderer rendererA, Renderer rendererB)
    {
        // Extract texture from renderer A based on renderer type
        Texture textureA = null;
        if (rendererA is SpriteRenderer && ((SpriteRenderer)rendererA).sprite != null)
        {
            textureA = ((SpriteRenderer)rendererA).sprite.texture;
        }
        else if (rendererA is MeshRenderer && ((MeshRenderer)rendererA).sharedMaterial != null)
        {
            textureA = ((MeshRenderer)rendererA).sharedMaterial.mainTexture;
        }

        // Extract texture from renderer B based on renderer type
        Texture textureB = null;
        if (rendererB is SpriteRenderer && ((SpriteRenderer)rendererB).sprite != null)
        {
            textureB = ((SpriteRenderer)rendererB).sprite.texture;
        }
        else if (rendererB is MeshRenderer && ((MeshRenderer)rendererB).sharedMaterial != null)
        {
            textureB = ((MeshRenderer)rendererB).sharedMaterial.mainTexture;
        }

        // Renderers are in the same batch if both have textures and they're identical
        return textureA != null && textureB != null && textureA == textureB;
    }

    /// <summary>
    /// Checks if a target renderer's bounds intersect with any renderer before it in the list.
    /// Used to ensure proper depth ordering: renderers that overlap must not be reordered.
    /// </summary>
    private bool isTargetIntersectAnyRenderer(List<Renderer> rendererList, int target)
    {
        for (int i = 0; i < target; i++)
        {
            if (isRendererIntersect(rendererList[target], rendererList[i]) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests if two renderers' bounding boxes intersect.
    /// </summary>
    private bool isRendererIntersect(Renderer rendererA, Renderer rendererB)
    {
        // A zero-size bounds counts as overlapping everything, so such a renderer is never moved
        // ahead of others.
        if (rendererA.bounds.size == Vector3.zero || rendererB.bounds.size == Vector3.zero)
        {
            return true;
        }
        else
        {
            return rendererA.bounds.Intersects(rendererB.bounds);
        }
    }

    // Editor-only functions.
    
    /// <summary>
    /// Called when gizmos are drawn. Performs sorting if alwaysSort is enabled (editor only, not playing).
    /// </summary>
    private void OnDrawGizmos()
    {
        // With alwaysSort on, every gizmo draw in edit mode re-sorts; otherwise sorting only
        // happens while selected.
        if (alwaysSort == true && Application.isEditor == true && Application.isPlaying == false)
        {
            updateSort();
        }
    }

    /// <summary>
    /// Called when gizmo is selected. Performs sorting when manually selected (editor only, not playing).
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (alwaysSort == false && Application.isEditor == true && Application.isPlaying == false)
        {
            updateSort();
        }
    }
}
