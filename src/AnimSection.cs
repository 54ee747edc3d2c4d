/*
 * Describes an animation clip as named, non-overlapping frame ranges, linked into a chain ordered
 * by start frame. AnimFrameData owns the sections. Add validates a range and converts it to
 * normalized time using the clip's total frame count. ResortSections then rebuilds the order, the
 * prev/next links, each sectionIndex and firstAnimSection after every change.
 * AnimFrameDataOverride copies a clip's data, derives a playback speed for each section from
 * target frame counts, and drops sections given zero frames. AnimSpeedHandler keeps an Animator's
 * speed in step with a modifiable stat.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class AnimSection
{
	public string name = string.Empty;

	/// <summary>
	/// Frame bounds are inclusive. AnimFrameDataOverride counts a section as endFrame - startFrame
	/// + 1 frames.
	/// </summary>
	public int startFrame = 0;
	public int endFrame = 30;

	/// <summary>
	/// These are fractions of the clip's length, derived from the frame bounds by
	/// RecalcNormalizedTime.
	/// </summary>
	public float startNormalizedTime = 0f;
	public float endNormalizedTime = 1f;

	public string prevAnimSectionName = string.Empty;
	public string nextAnimSectionName = string.Empty;

	/// <summary>
	/// The neighbour links are rewritten by AnimFrameData.ResortSections, and sectionIndex is this
	/// section's position in that order.
	/// </summary>
	public AnimSection prevAnimSection = null;
	public AnimSection nextAnimSection = null;

	public int sectionIndex = 0;

	public float speed = 1f;

	/// <summary>
	/// Copies every field, but prevAnimSection and nextAnimSection still point at the source's
	/// neighbours. AnimFrameData's copy constructor relinks them through ResortSections.
	/// </summary>
	public AnimSection(AnimSection animSection)
	{
		name = animSection.name;
		
		startFrame = animSection.startFrame;
		endFrame = animSection.endFrame;
		
		startNormalizedTime = animSection.startNormalizedTime;
		endNormalizedTime = animSection.endNormalizedTime;

		prevAnimSectionName = animSection.prevAnimSectionName;
		nextAnimSectionName = animSection.nextAnimSectionName;

		prevAnimSection = animSection.prevAnimSection;
		nextAnimSection = animSection.nextAnimSection;

		sectionIndex = animSection.sectionIndex;
		
		speed = animSection.speed;
	}

	public AnimSection(string newName, int newStartFrame, int newEndFrame)
	{
		// Reset restores all defaults first, so the links, index and speed start cleared before
		// the name and frames are set.
		Reset();

		name = newName;
		
		startFrame = newStartFrame;
		endFrame = newEndFrame;
	}

	/// <summary>
	/// Divides each frame bound by the clip's frame count. For example, frames 10 to 20 of a
	/// 40-frame clip give 0.25 and 0.5.
	/// </summary>
	public void RecalcNormalizedTime(int totalFrameCount)
	{
		startNormalizedTime = (float)startFrame/(float)totalFrameCount;
		endNormalizedTime = (float)endFrame/(float)totalFrameCount;
	}
	
	public void Reset()
	{
		name = string.Empty;
		
		startFrame = 0;
		endFrame = 30;
		
		startNormalizedTime = 0f;
		endNormalizedTime = 1f;

		prevAnimSectionName = string.Empty;
		nextAnimSectionName = string.Empty;

		prevAnimSection = null;
		nextAnimSection = null;

		sectionIndex = 0;

		speed = 1f;
	}
}

public class AnimFrameData
{
	public string animName = string.Empty;

	public int totalFrameCount = 30;

	public int framesPerSecond = 60;

	public AnimSection firstAnimSection = null;

	public Dictionary<string, AnimSection> sections;

	public string[] orderedSectionNames = null;

	public AnimFrameData(string newAnimName, int newTotalFrameCount = 30, int newFPS = 60)
	{
		animName = newAnimName;
		
		totalFrameCount = newTotalFrameCount;

		framesPerSecond = newFPS;

		sections = new Dictionary<string, AnimSection>();
		orderedSectionNames = null;
	}
	
	/// <summary>
	/// Deep-copies the sections so the copy can change without touching the source, then relinks
	/// them.
	/// </summary>
	public AnimFrameData(AnimFrameData newAnimFrameData)
	{
		sections = new Dictionary<string, AnimSection>();

		animName = newAnimFrameData.animName;

		totalFrameCount = newAnimFrameData.totalFrameCount;

		framesPerSecond = newAnimFrameData.framesPerSecond;

		orderedSectionNames = new string[newAnimFrameData.sections.Keys.Count];
		
		foreach(KeyValuePair<string, AnimSection> curPair in newAnimFrameData.sections)
		{
			sections[curPair.Key] = new AnimSection(curPair.Value);
		}

		if(newAnimFrameData.firstAnimSection != null)
		{
			// Looked up by name so that it refers to the new copy and not to the source's section.
			firstAnimSection = sections[newAnimFrameData.firstAnimSection.name];
		}

		ResortSections();
	}

	/// <summary>
	/// Throws if the range is reversed, or if either bound falls inside an existing section's
	/// inclusive range. For example, an existing (0, 10) with a new (10, 20) throws because 10 lies
	/// in both. A section already stored under the same name also takes part in this check before
	/// it is replaced.
	/// </summary>
	public void Add(AnimSection newSection)
	{
		if(newSection.startFrame > newSection.endFrame)
		{
			throw new System.Exception("Invalid frame range for " + newSection.name + " (" + newSection.startFrame + ", " + newSection.endFrame + ") ");
		}

		foreach(KeyValuePair<string, AnimSection> curPair in sections)
		{
			AnimSection curPairSection = curPair.Value;
			if((newSection.startFrame >= curPairSection.startFrame && newSection.startFrame <= curPairSection.endFrame) ||
			   (newSection.endFrame >= curPairSection.startFrame && newSection.endFrame <= curPairSection.endFrame))
			{
				throw new System.Exception("Overlapping anim timings! " + curPairSection.name + " (" + curPairSection.startFrame + ", " + curPairSection.endFrame + ") " + newSection.name + " (" + newSection.startFrame + ", " + newSection.endFrame + ") ");
			}
		}

		// Normalized times depend on totalFrameCount, so they are computed here as the section
		// enters the clip.
		newSection.RecalcNormalizedTime(totalFrameCount);

		sections[newSection.name] = newSection;

		ResortSections();
	}
	
	/// <summary>
	/// Orders sections by start frame and rewrites every link, name and index from scratch, so
	/// stale links from an earlier order never survive. With no sections the loop doesn't run, and
	/// firstAnimSection keeps its previous value.
	/// </summary>
	public void ResortSections()
	{
		KeyValuePair<string, AnimSection>[] sortedSectionPairs = sections.OrderBy(s => s.Value.startFrame).ToArray();

		orderedSectionNames = new string[sortedSectionPairs.Length];

		AnimSection prevSection = null;
		for(int i = 0; i < sortedSectionPairs.Length; ++i)
		{
			string curSectionName = sortedSectionPairs[i].Key;

			orderedSectionNames[i] = curSectionName;
	
			AnimSection curSection = sections[curSectionName];

			// Cleared first so that the last section ends with no next link and the first with no
			// previous one.
			curSection.prevAnimSectionName = string.Empty;
			curSection.nextAnimSectionName = string.Empty;
			
			curSection.prevAnimSection = null;
			curSection.nextAnimSection = null;

			if(prevSection != null)
			{
				curSection.prevAnimSectionName = prevSection.name;
				curSection.prevAnimSection = prevSection;
				
				prevSection.nextAnimSectionName = curSectionName;
				prevSection.nextAnimSection = curSection;
			}

			curSection.sectionIndex = i;

			prevSection = curSection;

			if(i == 0)
			{
				firstAnimSection = curSection;
			}
		}
	}

	public void Remove(string name)
	{
		// Removing an unknown name changes nothing, but the resort still runs.
		sections.Remove(name);

		ResortSections();
	}

	public void Print()
	{
		Debug.Log(" ---- " + animName + " Frame Data ----");
		
		// Logs in dictionary order. The chain line below shows the sorted order.
		foreach(KeyValuePair<string, AnimSection> curPair in sections)
		{
			AnimSection curSection = curPair.Value;

			Debug.Log(curSection.name + ": Frames (" + 
			          curSection.startFrame + ", " +
			          curSection.endFrame + ") Normalized Times: (" + 
			          curSection.startNormalizedTime + ", " +
			          curSection.endNormalizedTime + ") Speed: " +
			          curSection.speed);
		}

		string secOrderString = string.Empty;
		
		for(int i = 0; i < orderedSectionNames.Length; ++i)
		{
			secOrderString += orderedSectionNames[i] + " -> ";
		}

		secOrderString += " END!";
		
		Debug.Log(secOrderString);

		Debug.Log(" ------------------------------");
	}
}

public class AnimFrameDataOverride
{
	/// <summary>
	/// Maps a section name to its target frame count. A count of zero removes that section.
	/// </summary>
	Dictionary<string, int> overrides;
	
	public int overrideFrameCount = 0;
	
	public int overrideFPS = 60;

	public AnimFrameDataOverride(Dictionary<string, int> newOverrides)
	{
		overrides = newOverrides;
	}
	
	public AnimFrameData Generate(AnimFrameData frameData)
	{
		return Generate(this, frameData);
	}

	public static AnimFrameData Generate(AnimFrameDataOverride animDataOverride, AnimFrameData frameData)
	{
		AnimFrameData newFrameData = new AnimFrameData(frameData);

		// Reset on each call, then set to the sum of all target counts, zeros included. It
		// therefore holds the total frames of the most recently generated clip.
		animDataOverride.overrideFrameCount = 0;

		foreach(KeyValuePair<string, int> curPair in animDataOverride.overrides)
		{
			string givenName = curPair.Key;

			int givenFrameCount = curPair.Value;

			if(givenFrameCount == 0)
			{
				newFrameData.Remove(givenName);
			}

			animDataOverride.overrideFrameCount += givenFrameCount;
		}

		foreach(KeyValuePair<string, AnimSection> curPair in newFrameData.sections)
		{
			AnimSection curSection = curPair.Value;

			int origFrameCount = (curSection.endFrame - curSection.startFrame+1);

			// Speed is original frames divided by target frames. For example, a 0..29 section (30
			// frames) with a target of 15 plays at speed 2. Every section left after removals
			// needs an entry in overrides, or this lookup throws.
			curSection.speed = (float)origFrameCount/(float)animDataOverride.overrides[curSection.name];
		}
		
		return newFrameData;
	}
}

public class AnimSpeedHandler
{
	Animator anim;

	public SyncedNumVarStat animSpeedStat;

	public AnimSpeedHandler(Animator givenAnim)
	{
		anim = givenAnim;

		if(anim != null)
		{
			// The stat starts from the animator's current speed. With a null animator no stat is
			// created, and Modify returns early.
			animSpeedStat = new SyncedNumVarStat(givenAnim.speed);
		}
	}

	public void Modify(NumVarStatMod givenMod, bool givenStatus = true)
	{
		if(anim == null)
			return;

		animSpeedStat.Modify(givenMod, givenStatus);

		// Writes the stat's value back after each modification, so the animator plays at the
		// stat's current value.
		anim.speed = animSpeedStat.CurrentValue;
	}
}
