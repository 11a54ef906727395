/*
 * Sets up the diver skill cut-in: shows the diver image, skill name and offset, then tints its
 * parts and switches on the particle objects for the diver's element.
 */
using UnityEngine;
using System.Collections.Generic;

namespace prd_Skill_Cutin
{
	public class DiverAllRoot : MonoBehaviour
	{
		[SerializeField]
		private UITexture characterUITexture;

		[SerializeField]
		private Transform characterTransform;

		[SerializeField]
		private UILabel skillNameUILabel;

		[SerializeField]
		private UISprite backgroundMatUISprite;

		[SerializeField]
		private UISprite lowLineUISprite;

		[SerializeField]
		private UITexture lowLineAddUITexture;

		[SerializeField]
		private UISprite topLineUISprite;

		[SerializeField]
		private UITexture topLineAddUITexture;

		[SerializeField]
		private UISprite skillnameMatUISprite;


		[SerializeField]
		private List<GameObject> starParticleList;
		
		[SerializeField]
		private List<GameObject> lineParticleList;
		
		[SerializeField]
		private List<Color> backgroundMatColorList;
		
		[SerializeField]
		private List<Color> lineColorList;
		
		[SerializeField]
		private List<Color> lineAddColorList;

		[SerializeField]
		private List<Color> skillnameMatColorList;



		public void SetupCutIn(ELEMENT diverElement, string skillName, Texture diverImage
		                       , Vector2 diverSkillOffsetVector, int diverId)
		{
			this.characterUITexture.mainTexture						= diverImage;
			
			this.skillNameUILabel.text								= skillName;

			// The Vector2 offset becomes a local position with a z of zero.
			this.characterTransform.localPosition					= diverSkillOffsetVector;

			// The element's numeric value indexes all six lists, so each needs an entry at every
			// element value passed in; an element of value 2 takes the third entry of each.
			var elementIndex										= (int)diverElement;
			
			// Only switches the chosen element's particles on; nothing here switches the others
			// off.
			this.starParticleList[elementIndex].SetActive(true);
			this.lineParticleList[elementIndex].SetActive(true);
			this.backgroundMatUISprite.color						= this.backgroundMatColorList[elementIndex];
			this.lowLineUISprite.color								= this.lineColorList[elementIndex];
			this.lowLineAddUITexture.color							= this.lineAddColorList[elementIndex];
			// Top and low lines read the same two colour lists, so both edges always match.
			this.topLineUISprite.color								= this.lineColorList[elementIndex];
			this.topLineAddUITexture.color							= this.lineAddColorList[elementIndex];
			this.skillnameMatUISprite.color 						= this.skillnameMatColorList [elementIndex];
		}
	}
}
