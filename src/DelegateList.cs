/*
 * A List whose + and - operators add or remove one item in place and return that same list, so +=
 * and -= change it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DelegateList<T> : List<T> {

	public DelegateList() : base() {}
	public DelegateList(IEnumerable<T> ie) : base(ie) {}

	public static DelegateList<T> operator+(DelegateList<T> op1, T op2){
		op1.Add(op2);
		return op1;
	}

	public static DelegateList<T> operator-(DelegateList<T> op1, T op2){
		op1.Remove(op2);
		return op1;
	}
}
