/*
 * Grows a pool from zero to a random size over timeToComplete seconds, then counts the timer back
 * down while the alpha follows it, and destroys the object when the timer reaches zero.
 */
using UnityEngine;

public class LiquidPool : MonoBehaviour
{
    public float minSize = 0.5f;
    public float maxSize = 1.0f;

    public float timeToComplete = 0.5f;
    private float currentTime = 0;
    private float randomSize;

    private bool fadingOut;
    private MeshRenderer mr;
    private Material mat;

    private void Start()
    {
        transform.localScale = Vector3.zero;
        randomSize = Random.Range(minSize, maxSize);
        mr = GetComponent<MeshRenderer>();
        mat = mr.material;
        // Assigning a copied material lets each pool fade its own alpha without touching the
        // material it started from.
        mat = Instantiate(mat);
        mr.material = mat;
    }

    private void Update()
    {
        currentTime += Time.deltaTime * (!fadingOut ? 1 : -1);

        if (currentTime >= timeToComplete) fadingOut = true;

        if (fadingOut)
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Lerp(0, 1, currentTime / timeToComplete));
        else
            transform.localScale = Vector3.one * Mathf.Lerp(0, randomSize, currentTime / timeToComplete);

        if (fadingOut) if (currentTime <= 0) Destroy(transform.gameObject);
    }
}
