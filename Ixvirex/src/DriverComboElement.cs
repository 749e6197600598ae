/*
 * Serializable data record listing five member ids and one BuffId, with no behaviour of its own.
 */
using System;

[Serializable]
public class DriverComboElement : Element
{
    public string Member1;
    public string Member2;
    public string Member3;
    public string Member4;
    public string Member5;
    public string BuffId;

    public DriverComboElement()
    {
    }
}
