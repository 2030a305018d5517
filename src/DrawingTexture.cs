/*
 * Paints onto the main texture of this object's material on the GPU. Each frame while painting is
 * allowed, it casts a ray from the main camera through brushPosition's screen position, and on a
 * hit against this object paints at the hit's texture coordinate. A paint copies the render target
 * into a temporary texture and blits it back through paintShader, which reads the colour, size,
 * brush kind and UV set on it. The first paint replaces the material's texture with a render
 * target, copying the existing texture or filling a 1024 by 1024 target with clearColour.
 */
using UnityEngine;

public class DrawingTexture : MonoBehaviour
{
    public Color clearColour;
    public Material paintShader;
    public bool allowPainting = true;
    public bool eraserSelected;
    public Transform brushPosition;

    RenderTexture m_paintTarget;
    RenderTexture m_tempRenderTarget;

    Material m_material;
    RaycastHit hitInfo;
    Ray ray;
    Vector2 uvTextureHit = Vector2.zero;

    private void Init()
    {
        if (m_material == null)
        {
            m_material = gameObject.GetComponent<Renderer>().material;
        }

        // Skips setup when the material already shows the paint target.
        if (m_paintTarget != null && m_material.mainTexture == m_paintTarget)
        {
            //Already initialised
            return;
        }

        if (m_material.mainTexture != null)
        {
            if (m_paintTarget == null)
            {
                m_paintTarget = new RenderTexture(m_material.mainTexture.width, m_material.mainTexture.height, 0);
            }

            Graphics.Blit(m_material.mainTexture, m_paintTarget);
            m_material.mainTexture = m_paintTarget;
        }
        else
        {
            if (m_paintTarget == null)
            {
                m_paintTarget = new RenderTexture(1024, 1024, 0);
            }

            // A 1 by 1 texture stretched by the blit fills the whole target with clearColour.
            Texture2D t = new Texture2D(1, 1);
            t.SetPixel(0, 0, clearColour);
            t.Apply();
            Graphics.Blit(t, m_paintTarget);
            m_material.mainTexture = m_paintTarget;
        }

        hitInfo = new RaycastHit();
    }

    private void Update()
    {
        if (!allowPainting)
            return;

        ray = Camera.main.ScreenPointToRay(brushPosition.position);

        // The hit's texture coordinate is only meaningful for a mesh collider.
        if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider.gameObject == gameObject)
        {
            HandleClick(hitInfo);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(ray);
    }

    private void HandleClick(RaycastHit Hit)
    {
        uvTextureHit = Hit.textureCoord;
        PaintAt(uvTextureHit);
    }

    public void ResetDrawing()
    {
        // Call this only after painting has started, since it uses the material and paint target
        // that the first PaintAt creates.
        Texture2D t = new Texture2D(1, 1);
        t.SetPixel(0, 0, clearColour);
        t.Apply();
        Graphics.Blit(t, m_paintTarget);
        m_material.mainTexture = m_paintTarget;
    }

    public void SelectColor(Color color)
    {
        // set the color to be applied
        paintShader.SetVector("_PaintBrushColour", color);
    }

    public void SelecBrush(float brush)
    {
        // set the brush to be applied
        paintShader.SetFloat("_SelectedBrush", brush);
    }

    public void SelectSize(float size)
    {
        // set the paint brush size
        paintShader.SetFloat("_PaintBrushSize", size);
    }

    void PaintAt(Vector2 Uv)
    {
        Init();

        if (m_tempRenderTarget == null)
        {
            // Created on first use at the paint target's size.
            m_tempRenderTarget = new RenderTexture(m_paintTarget.width, m_paintTarget.height, 0);
        }

        //set UV position where touched happened
        paintShader.SetVector("PaintUv", Uv);

        //copy the paint target into the temp render texture
        Graphics.Blit(m_paintTarget, m_tempRenderTarget);

        // Blitting from the copy rather than from the paint target avoids reading and writing the
        // same texture in one pass, and the shader draws the stroke over the copied image.
        Graphics.Blit(m_tempRenderTarget, m_paintTarget, paintShader);
    }
}
