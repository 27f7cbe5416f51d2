using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
public class Despawn : MonoBehaviour 
{
    // Reference to the SpriteRenderer
    SpriteRenderer rend;
	public bool DespawnThis;

    // Seconds it will take to blend
    public float time = 2f;

	public float delay = 2.5f;

    void Awake()
    {
        // Set the rend variable
        rend = GetComponentInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// PoolManager calls this on every spawn. Reused instances come back faded, so alpha is reset
    /// here.
    /// </summary>
    void OnSpawned () 
    {
        // Set alpha to fully opaque at the start
        Color newColor = rend.color;
        newColor.a = 1.0f;
        rend.color = newColor;

		// With DespawnThis the object is despawned after time seconds with no fade.
		if (DespawnThis)
			PoolManager.Pools["Projectiles"].Despawn(transform , time);
		else
        	// Start BlendAlpha
        	StartCoroutine(BlendAlpha(delay));
    }

    private IEnumerator BlendAlpha(float delay) 
    {     
		yield return new WaitForSeconds(delay);
        // Alpha falls about 1 per second and stops at 0.3, so from opaque the fade takes about 0.7
        // seconds after the delay.
        while (rend.color.a >= 0.3f) 
	    {       
			// Get the current alpha
			float alpha = rend.color.a;
			// Decrease alpha
	
			alpha -= Time.deltaTime ;
	
			// Make a new variable newColor that stores the alpha we've calculated before. Then insert newColor into our SpriteRenderer
			Color newColor = new Color(1,1,1, alpha);
			rend.color = newColor;
			yield return null;
		}
		PoolManager.Pools["Projectiles"].Despawn(transform);
	}
}
