using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An ingredient on the table; tells the game when it is clicked.
/// </summary>
public class Ingredient : MonoBehaviour
{
    public enum Type
    {
        CAN_BE_FRIED,
        CANNOT_BE_FRIED
    }

    public Type ingredientType;
    // 1, or 0.5 while picked
    public float _Alpha = 1;

    public event UnityAction<Type, Ingredient> DispatchIngredientClick;

    void OnMouseDown()
    {
        DispatchIngredientClick?.Invoke(ingredientType, this);
    }

    /// <summary>
    /// Toggles the pick at once and fades the sprite to it.
    /// </summary>
    public void DoFade()
    {
        _Alpha = _Alpha < 1 ? 1 : 0.5f;
        GetComponent<SpriteRenderer>().DOFade(_Alpha, 0.25f);
    }

    public void AddGray()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        sprite.color = new Color(0.5f, 0.5f, 0.5f, sprite.color.a);
    }
}
