/*
 * Declares three pointer callbacks: hover on or off, click, and press.
 */
using UnityEngine;

public interface IMouse
{
    public void MouseOver(bool isTrue);

    public void MouseClick();

    public void MousePress();
}
