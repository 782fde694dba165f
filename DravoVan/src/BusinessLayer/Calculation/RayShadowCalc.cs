using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DravoVan.BusinessLayer.Calculation
{
    class RayShadowCalc : RayAmenityCalc
    {
        bool newShadowOnly;
        SHADOWCalcHelper shadowHelper;

        public RayShadowCalc(int width, int height, bool newshadow) : base(width, height) 
        {
            newShadowOnly = newshadow;
        }
        public override void Initialize(List<GROUPS> renderGroups)
        {
            base.Initialize(renderGroups);
            shadowHelper = (SHADOWCalcHelper)calcHelper;
        }
        /// <summary>
        /// This returns the number of blocked sun dots seen from vp. A partly transparent hit
        /// counts as a fraction of a dot.
        /// </summary>
        protected override double Calc(LightVector vp, LightVector dir, BriroliaRender raycaster)
        {
            double shading = 0; //how many sun dots are blocked/ in shadow            
            //the inverse of shading is then the actual hours

            //check each dot on sun track (boolean image), if ray directed to dot has and intersection
            foreach (var dot in shadowHelper.sundots)
            {
                if (dot.Va < 0) //dot is below the horizon, so no need to check
                    continue;

                // The dot's horizontal angle is turned into a ray heading of 1.5π minus Ha. For
                // example, Ha = π/2 gives a heading of π.
                LightRay r = LightRay.CreateRay(vp, ((Math.PI * 1.5) - dot.Ha), dot.Va);
                ISect isect = raycaster.Scene.TraceFirst(r);
                var shade = raycaster.RenderTriangleWithTransparency(ref isect);

                var IsBlocked = false;

                //Shadow calculation should be limited to object in shadow categories 
                //meaning only the first (distance from grid point) blocking element should be checked.
                //then in the next loop, if no intersection was found, then we know it would hit a non shadow casting object.
                if (!ISect.IsNull(isect))
                {
                    if (newShadowOnly)
                    {
                        // In new-shadow-only mode, shadow casters and existing obstructions can
                        // let the ray pass on. The ray keeps going past each of them.
                        if (isect.Thing.EntityType == (int)(EntityType.SELLARIO_SHADOWCASTER) || isect.Thing.EntityType == (int)EntityType.SELLARIO_EXISTINGOBSTRUCTIONS)
                        {
                            var nextisect = isect;
                            while (!ISect.IsNull(nextisect) && (nextisect.Thing.EntityType == (int)EntityType.SELLARIO_SHADOWCASTER || nextisect.Thing.EntityType == (int)EntityType.SELLARIO_EXISTINGOBSTRUCTIONS))
                            {
                                //we proceed ray to the next segment start position
                                r.SetRay((nextisect).Position, r.Dir, LightRay.Epsilon);
                                nextisect = raycaster.Scene.TraceFirst(r);

                            }
                            // When the first hit is a shadow caster or existing obstruction, the
                            // dot counts as blocked only if the ray leaves the scene after passing
                            // them. If the ray later meets any other object, the dot is not
                            // blocked.
                            IsBlocked = ISect.IsNull(nextisect);
                        }
                    }
                    else
                    {
                        IsBlocked = true;
                    }
                }
                else { IsBlocked = false; } //nothing was hit

                //only if blocked, the current dot is added to the shading.
                if (IsBlocked)
                {
                    // shade.W is taken from the first hit only. A value strictly between 0 and 1
                    // adds 1 - W, so a W of 0.25 adds 0.75. A W of 0, 1 or any value outside that
                    // range adds a whole dot.
                    if (0 < shade.W && shade.W < 1)
                    {
                        shading += (1 - shade.W);
                    }
                    else
                    {
                        shading++;
                    }
                }
            }

            return shading;
        }



    }
}
