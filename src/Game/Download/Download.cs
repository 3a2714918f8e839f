/*
 * Declares the callback signature that takes one download record and returns a Boolean.
 */
using System;

namespace Game.Download{
	public delegate Boolean FuncAfterDownloadDo(COneDownloadRec cownload);
}
