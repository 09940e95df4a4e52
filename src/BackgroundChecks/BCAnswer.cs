/*
 * Builds one background-check answer choice from a data row: its key, its description, and Default
 * and Failure flags that are read with false passed as the fallback.
 */
using System.Data;

namespace HQ.BackgroundChecks
{
	public class BCAnswer
	{
		public PrimaryKey		AnswerKey { get; set; }
		public string			Descr { get; set; }
		public bool				Default { get; set; }
		public bool				Failure { get; set; }

		//=========================================
		public BCAnswer(DataRow row)
		{
			AnswerKey	= new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
			Descr		= row["Descr"] as string;
			Default		= Query.ExtractBool(row, nameof(Default), false);
			Failure		= Query.ExtractBool(row, nameof(Failure), false);
		}
	}
}
