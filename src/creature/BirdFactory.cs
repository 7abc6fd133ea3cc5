/*
 * Adds the behaviour component that fits a bird's state. Eggs get EggBirdAI, or SpineEggBird
 * initialised with the egg type and colours for Spine birds. Grown birds whose species is on the
 * config's walking list get WalkingFishAI, and all other grown birds get BirdAI.
 */
using System;
using data;
using UnityEngine;

namespace creature
{
    public class BirdFactory
    {
        /// <summary>
        /// Created lazily by GetInstance; the private constructor means callers obtain the factory
        /// only through it.
        /// </summary>
        public static BirdFactory instance;

        private BirdFactory()
        {
        }

        public static BirdFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new BirdFactory();
            }
            return instance;
        }

        public void AddTrueComponent(GameObject birdGameObject, BirdData birdData)
        {
            if (birdData.age == BirdData.egg)
            {
                if (!birdData.isSpine)
                    birdGameObject.AddComponent<EggBirdAI>();
                else
                    birdGameObject.AddComponent<SpineEggBird>().InitSpineEgg(birdData.eggType, birdData.colours, birdData.coloursPlpl);
            }
			else
			{
				bool walking = false;
				GlobalData globalData = DataManager.GetInstanse().userData;
				// The loop checks every listed species and does not stop at a match; one match is
				// enough to set walking.
				for (int i = 0; i < globalData.configData.walkingBirdSpecie.Count; i++) {
					if (globalData.configData.walkingBirdSpecie[i].Equals(birdData.specie)) {
						walking = true;
					}
				}

				if (walking)
					birdGameObject.AddComponent<WalkingFishAI>();
				else
                	birdGameObject.AddComponent<BirdAI>();
            }
        }
    }
}
