/*
 * Steps an inner coroutine by hand and reports its end, an early CoroutineResult yield or an
 * exception to a finish callback. Other yielded values are passed on to the scheduler running the
 * wrapper.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class CoroutineWrapper<T>
{
	public class CoroutineResult
	{
		public T 	result;
		public string	strErrMsg;
	};

	public delegate void	CoroutineFinProc( CoroutineResult retObj );

	public static IEnumerator	wrapperCoroutine(IEnumerator co, CoroutineFinProc finishDelegate )
	{
		
		while (true)
		{
			object retObj = null;
			try {
				if (co.MoveNext() == false)
				{
					if (finishDelegate != null)
						finishDelegate(new CoroutineResult());
					break;
				}

				retObj = co.Current;
				// The type must match exactly. Only a CoroutineResult ends the wrapper early, and
				// that object goes to the callback rather than being yielded on.
				if ((retObj != null) && (retObj.GetType() == typeof(CoroutineResult)))
				{
					CoroutineResult corRetObj = (CoroutineResult)retObj;
					if (finishDelegate != null )
						finishDelegate(corRetObj );
					break;
				}
			}catch( Exception e )
			{
				if (finishDelegate != null )
				{
					CoroutineResult	retExceptionObj = new CoroutineResult();
					retExceptionObj.strErrMsg = e.Message;
					Debug.LogError("Coroutine Exceprion:"+e);
					finishDelegate(retExceptionObj );
				}
				break;
			}
			// The yield sits outside the try because C# forbids yield return inside a try that has
			// a catch.
			yield return retObj;
		}

	}
}
