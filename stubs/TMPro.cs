// A plain stand-in for TextMeshPro's text component; it is not TextMeshPro: it only holds the text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
