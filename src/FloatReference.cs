using UnityEngine;


// When using FloatRefernces, you can switch the bool value to either use a float variable or a constant value!
[System.Serializable]
public class FloatReference 
{
    public bool UseConstant = true;
    public float ConstantValue;
    public FloatVariable Variable;

    public float Value // Readonly property will get the value of the referenced object
    {
        get
        {
            return UseConstant ? ConstantValue : Variable.Value;
        }
    }
}
