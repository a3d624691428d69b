/*
 * A Text that picks its own best-fit font size before building its mesh and records how many lines
 * were laid out. _UseFitSettings runs the text generator, and OnPopulateMesh turns the generator's
 * vertices into quads. OnPopulateMesh then stores the line count in VisibleLines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShrinkText : Text
{
    public int VisibleLines { get; private set; }

    private readonly UIVertex[] _tmpVerts = new UIVertex[4];
    
    /// <summary>
    /// 适应设置
    /// </summary>
    void _UseFitSettings()
    {
        // Built-in best fit is switched off in the settings, so the loop below picks the size
        // itself.
        var setting = GetGenerationSettings(rectTransform.rect.size);
        setting.resizeTextForBestFit = false;
        
        if (!resizeTextForBestFit)
        {
            cachedTextGenerator.PopulateWithErrors(text, setting, gameObject);
        }
        else
        {
            var minSize = resizeTextMinSize;
            var charCount = text.Length;

            // Sizes are tried from largest to smallest, stopping at the first where every
            // character is visible. For example, with max 30, min 10 and 50 characters, if 42 show
            // at 30 and 50 show at 29, size 29 is kept. If no size fits, the result at the minimum
            // size stays.
            for (var size = resizeTextMaxSize; size >= minSize; --size)
            {
                setting.fontSize = size;
                cachedTextGenerator.PopulateWithErrors(text, setting, gameObject);
                if (cachedTextGenerator.characterCountVisible == charCount)
                    break;
            }
        }

    }

    protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (null == font)
                return;
 
            // Suppresses the font-texture-rebuilt callback while the generator runs and the mesh
            // is filled.
            m_DisableFontTextureRebuiltCallback = true;
            
            _UseFitSettings();
            
 
            IList<UIVertex> verts = cachedTextGenerator.verts;
            // Generator output is in pixels; scaling by 1/pixelsPerUnit gives canvas units.
            float unitsPerPixel = 1 / pixelsPerUnit;
            int vertCount = verts.Count;
 
            if (vertCount <= 0)
            {
                toFill.Clear();
                return;
            }
 
 
            // The offset that snaps the first vertex to the pixel grid is applied to every vertex,
            // so the whole block of text shifts together.
            Vector2 roundingOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
            roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;
            toFill.Clear();
            if (roundingOffset != Vector2.zero)
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    // i & 3 equals i % 4, so every four vertices form one glyph quad, which is
                    // emitted at i = 3, 7, 11 and so on.
                    int tempVertsIndex = i & 3;
                    _tmpVerts[tempVertsIndex] = verts[i];
                    _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                    _tmpVerts[tempVertsIndex].position.x += roundingOffset.x;
                    _tmpVerts[tempVertsIndex].position.y += roundingOffset.y;
                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(_tmpVerts);
                }
            }
            else
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    int tempVertsIndex = i & 3;
                    _tmpVerts[tempVertsIndex] = verts[i];
                    _tmpVerts[tempVertsIndex].position *= unitsPerPixel;
                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(_tmpVerts);
                }
            }
            m_DisableFontTextureRebuiltCallback = false;
         
            VisibleLines = cachedTextGenerator.lineCount;
            
        }

}
