/*
 * Moves this object with the arrow keys at 100 units per second and moves its parent by the
 * negated local position, so the map shifts opposite to the object. Each key is checked
 * separately, so diagonal moves combine. After each move the sprite's sorting order is set to the
 * rounded, negated y: y 12.6 gives -13, so lower objects draw in front.
 */
using System;
using UnityEngine;
public class TiledRoleTest : MonoBehaviour
{
    public SpriteRenderer render;
    public GameObject mapRoot;
    float speed = 100;

    void Start()
    {
        mapRoot = transform.parent.gameObject;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // MoveTowards toward a point 10 units away limits each step to speed·dt. The object
            // therefore moves 100·dt per frame unless dt exceeds 0.1 s.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(-10, 0), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(10, 0), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(0, 10), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + new Vector3(0, -10), Time.deltaTime * speed);
            render.sortingOrder = -Convert.ToInt32(transform.localPosition.y);
        }
        mapRoot.transform.localPosition = new Vector3(-transform.localPosition.x, -transform.localPosition.y);
    }
}
