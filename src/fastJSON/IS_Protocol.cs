/*
 * Declares delegates converting a string to an object and back.
 */
using System;
using Impeller;
using ProtoBuf;
using UnityEngine;
namespace fastJSON
{
public delegate System.Object Deserialize(string data);
public delegate string Serialize(System.Object data);
}
