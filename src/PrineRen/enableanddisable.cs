using UnityEngine;
 
namespace PrineRen
{

    /// <summary>
    /// Keeps enable active exactly when disable is inactive in the hierarchy, checked every frame.
    /// </summary>
    public class enableanddisable : MonoBehaviour
    {
        public GameObject enable;
        public GameObject disable;
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (disable.activeInHierarchy == true)
            {
                enable.SetActive(false);
            }
            else
            {
                enable.SetActive(true);
            }
        }
    }
}
