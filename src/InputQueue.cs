/*
 * InputQueue holds InputData entries in a public list, and PushInput appends them in arrival
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputData
{
    string inputDesc;
    System.TimeSpan ts;
    string inputContent; 
}

public class InputQueue
{
    public List<InputData> inputList = new List<InputData>();

    public void PushInput(InputData inputData)
    {
        inputList.Add(inputData);
    }
}
