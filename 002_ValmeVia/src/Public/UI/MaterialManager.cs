/*
 * Switches UI Image and Text components between a normal and a gray material, loading each
 * material from Resources on first use and caching it in a static field shared by every caller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Public.UI
{
    public class MaterialManager : MonoBehaviour
    {
        public static Material normalMat;
        public static Material grayMat;

        public static void SetNormalMat(Image img)
        {
            // If the asset is missing or is not a Material, the cast yields null and the load is
            // retried on the next call.
            if (!normalMat)
            {
                normalMat = Resources.Load("Materials/normal") as Material;
            }
            img.material = normalMat;
        }

        public static void SetNormalMat(Text txt)
        {
            if (!normalMat)
            {
                normalMat = Resources.Load("Materials/normal") as Material;
            }
            txt.material = normalMat;
        }

        public static void SetGrayMat(Image img)
        {
            if (!grayMat)
            {
                grayMat = Resources.Load("Materials/gray") as Material;
            }
            img.material = grayMat;
        }

        public static void SetGrayMat(Text txt)
        {
            if (!grayMat)
            {
                grayMat = Resources.Load("Materials/gray") as Material;
            }
            txt.material = grayMat;
        }
    }
}
