/*
 * Holds an inspector reference to an add button; Start is empty.
 */
using UnityEngine;

public class AddFriend : MonoBehaviour
{
    public UIButton addBtn;

    private void Start()
    {
        
    }

    
}
