/*
 * Serializable error reply: a status code and an Error text.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{   
	[Serializable]
	public class ErrorMessage
	{
		public int status;

		public string Error;
	}
}
