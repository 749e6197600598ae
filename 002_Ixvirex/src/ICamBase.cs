using UnityEngine;

public interface ICamBase {}
