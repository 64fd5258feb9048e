/*
 * Draws one surpass marker: a background sprite chosen by filled or empty and by middle or end
 * piece, plus a point sprite picked by Type, which is hidden when the marker is empty. SurpassPage
 * calls Setup once per marker and uses GetType to turn a card's camp number into a Type.
 */
using UnityEngine;

public class SurpassPoint : MonoBehaviour {
    public enum Type {
        Empty = -1,
        Wu = 0,
        Wei,
        Su,
        Han
    };
    public UISprite background;
    public UISprite point;
    private string[] bkSprite = new string[] {"k02_p67", "k02_p68", "k02_p69", "k02_p70"};
    private string[] pointSprite = new string[] {"k02_p18", "k02_p19", "k02_p20", "k02_p21"};

	private void Start() {
	}

    public void Setup(Type type, bool isEnd) {
        // Background index: 0 empty middle, 1 empty end, 2 filled middle, 3 filled end; e.g. Su
        // with isEnd gives 3.
        int backgroundIndex = type == Type.Empty ? 0 : 2;
        backgroundIndex = isEnd ? backgroundIndex + 1 : backgroundIndex;
        background.spriteName = bkSprite[backgroundIndex];
        background.MakePixelPerfect();

        if (type == Type.Empty) {
            point.enabled = false;
        } else {
            point.enabled = true;
            // Type values 0 to 3 index pointSprite directly; Empty (-1) never reaches this line.
            point.spriteName = pointSprite[(int)type];
        }
        point.transform.localPosition = isEnd ? new Vector3(18.0f, 0.0f, -1.0f) : new Vector3(15.5f, 0.0f, -1.0f);
    }

    /// <summary>
    /// Camps 1 to 4 map to Wei, Su, Wu and Han, an order that differs from the enum values; any
    /// other number gives Empty, which hides the point.
    /// </summary>
    public static SurpassPoint.Type GetType(int camp) {
        if (camp == 1) {
            return Type.Wei;
        }
        if (camp == 2) {
            return Type.Su;
        }
        if (camp == 3) {
            return Type.Wu;
        }
        if (camp == 4) {
            return Type.Han;
        }
        return Type.Empty;
    }

    private void OnDestroy() {
        background = null;
        point = null;
        bkSprite = null;
        pointSprite = null;
    }
}
