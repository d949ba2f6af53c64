/*
 * A pooled particle effect. Each Reset from the pool starts a timer that hands the object back to
 * the pool 1.1 seconds later, and the SetColor methods tint its Fireworks2 child.
 */
using System.Collections;
using PriveLio.Context;
using UnityEngine;

public class Fireworks : BMRecycler
{
    private System.Collections.IEnumerator Run()
    {
        yield return new WaitForSeconds(1.1f);
        BMPool.Abandon(this.gameObject);
    }

    private Color[] fireWorksColor = new Color[]
    {
        new Color(28/255f, 200/255f, 0xFF/255f, 1f),
        new Color(0xFF/255f, 79/255f, 126/255f, 1f),
        new Color(0xFF/255f, 220/255f, 31/255f, 1f),
        new Color(95/255f, 0xF1/255f, 73/255f, 1f),
        new Color(188/255f, 0x6C/255f, 0xFF/255f, 1f),
    };

    public override void Reset()
    {
        base.Reset();
        this.StartCoroutine(this.Run());
        
    }

    public void SetColor()
    {
        // Random.Range with int bounds excludes the maximum, so idx runs from 0 to 4 across the
        // five palette colors.
        int idx = Random.Range(0, fireWorksColor.Length);
        Transform t = transform.Find("Fireworks2");
        // Needs a child named Fireworks2, because Find returns null otherwise.
        t.GetComponent<ParticleSystem>().renderer.material.SetColor("_TintColor", fireWorksColor[idx]);
    }

    public void SetColor2(Color color)
    {
        Transform t = transform.Find("Fireworks2");
        t.GetComponent<ParticleSystem>().renderer.material.SetColor("_TintColor", color);        
    }
}
