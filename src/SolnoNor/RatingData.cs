/*
 * A data object that carries one integer rating.
 */
using UnityEngine;

namespace SolnoNor
{
public class RatingData : DataObject {

	public int rating;

	public RatingData(){

	}
	
	public RatingData(int rating){
		this.rating = rating;
	}
}
}
