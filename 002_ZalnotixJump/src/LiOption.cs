// Options list row: marks a row prefab whose UIButton sits on the root or among its children.
using UnityEngine;

public class LiOption : MonoBehaviour
{
}
