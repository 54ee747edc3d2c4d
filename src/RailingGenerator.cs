/*
 * Declares the RailingGenerator type, which holds no fields or methods.
 */
using UnityEngine;
using Chaos;

public class RailingGenerator {

}
