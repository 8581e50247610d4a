/*
 * Each time vridniX's trigger enters, mirrors the visuel object horizontally and moves the two
 * shot origins of the parent Machine4Head to suit the new facing.
 */
using UnityEngine;

public class Machine4Flip : MonoBehaviour {

    public GameObject visuel;

	void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                Vector3 scale = visuel.transform.localScale;

                scale.x *= -1;
                visuel.transform.localScale = scale;

                // Only an x scale of exactly 1 takes this branch. Starting at 1, the first entry
                // gives -1 and the else positions, and the next entry gives 1 and these. Both
                // origins sit 0.5 further left here than in the else branch.
                if(visuel.transform.localScale.x == 1)
                {
                    transform.parent.GetComponent<Machine4Head>()._originsTir[0].transform.localPosition = new Vector3(0.19f, 0.21f, 0f);
                    transform.parent.GetComponent<Machine4Head>()._originsTir[1].transform.localPosition = new Vector3(-0.68f, 0.2f, 0f);
                }
                else
                {
                    transform.parent.GetComponent<Machine4Head>()._originsTir[0].transform.localPosition = new Vector3(0.69f, 0.153f, 0f);
                    transform.parent.GetComponent<Machine4Head>()._originsTir[1].transform.localPosition = new Vector3(-0.18f, 0.2f, 0f);
                }
            }
        }
    }
}
