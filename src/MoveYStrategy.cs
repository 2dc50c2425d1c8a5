/*
 * Lowers a movable tool into a container in steps along the container's up axis and raises it back
 * out, driven by the vertical joystick axis or two sort buttons. ExecuteContext computes evenly
 * spaced level points and then moves the tool straight down to the first level. Update reads input
 * each frame and calls MoveUp or MoveDown only while no tween is running. Each step is a
 * quarter-second tween whose completion calls SetupToolRigidbody, which clears isToolMoving and
 * sets the rigidbody constraints. CurrentLevel -1 means the tool is above all levels, at the
 * container's start position.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class MoveYStrategy : BaseContextStrategy
{
	/// <summary>
	/// Level points run from top to bottom: index 0 is the highest, and the last index is nearest
	/// the container origin.
	/// </summary>
	private Vector3[]      levelsPositions;
	private MovableTool    tool;
	private Rigidbody      toolRigidBody;
	private bool           isToolMoving;
	private Container      container;
	/// <summary>
	/// Offset from the current level point to the tool. Keeping it makes each step shift the tool
	/// by exactly the gap between two level points instead of snapping the tool onto them.
	/// </summary>
	private Vector3        positionDifferenceOnLevel;
	private Blender        blender;
	public float           Context_NumberOfLevels { get; set; }
	public int             CurrentLevel { get; set; }
	/// <summary>
	/// Set on the first downward step and cleared on exit. While it is set, Update forces the
	/// rigidbody to be kinematic every frame.
	/// </summary>
	private bool isLowered;

	public override BaseContextStrategy ExecuteContext (ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		this.Context_NumberOfLevels = GetFloatPropertyValue(strategy, "Context_NumberOfLevels");
		this.CurrentLevel = -1;

		this.tool      = this.SrcData.GetComponent<MovableTool>();
		this.container = this.DestData.GetComponent<Container>();
		this.blender   = this.tool as Blender;

		this.toolRigidBody = this.tool.PhysicsController.MoveRigidbody;
		// Turns the tool rigidbody to the container's local Euler angles over half a second,
		// alongside the first downward move.
		this.toolRigidBody.DORotate(this.container.transform.localEulerAngles, 0.5f);

		if (this.tool == null)
		{
			throw new System.NullReferenceException("Tool is null, during executing MoveYStrategy");
		}

		if (this.toolRigidBody == null)
		{
			throw new System.NullReferenceException("Tool rigidbody is null, during executing MoveYStrategy");
		}

		if (this.container == null)
		{
			throw new System.NullReferenceException("Container is null, during executing MoveYStrategy");
		}

		CalculateLevels();

		MoveDown();

        this.Initialize(false);

		return this;
	}

	private void CalculateLevels()
	{
		// The configured float is truncated here, so 3.7 gives three levels.
		int numberOfLevels = (int)this.Context_NumberOfLevels;

		Transform containerTransform = this.container.transform;
		// The step is the distance from the container origin to the water centre point divided by
		// the level count; a distance of 2 with 4 levels gives 0.5.
		float step = Vector3.Distance(this.container.water.centerPoint.transform.position, containerTransform.position) / numberOfLevels;

		this.levelsPositions = new Vector3[numberOfLevels];

		for (int i = numberOfLevels - 1; i >= 0; i--)
		{
			// Each point sits half a step inside its slot. With 4 levels and a step of 0.5, index
			// 0 is 1.75 above the origin and index 3 is 0.25 above it, measured along the
			// container's rotated up vector.
			this.levelsPositions[i] = containerTransform.position + containerTransform.rotation * Vector3.up * (numberOfLevels - i - 0.5f) * step;
		}
	}

    protected override void Update()
	{
		if (this.isLowered)
		{
			this.toolRigidBody.isKinematic = true;
		}

		if (!this.CanExecuteContext())
		{
			return;
		}

		float axisValue = 0f;

		if (Game.Input.JoystickControl)
		{
			axisValue = Game.Input.StrategyRotateVertical.GetAxis(true, "context_UD");
		}
		else
		{
			// When both buttons are held, this later check wins, so moving down takes priority.
			if (Game.Input.SortNext.GetButton(true, "context_6"))
			{
				axisValue = 1f;
			}

			if (Game.Input.SortPrevious.GetButton(true, "context_5"))
			{
				axisValue = -1f;
			}
		}


        if (!this.isToolMoving)
        {
            this.MoveUpDown(axisValue);
        }
        else
        {
			// While a tween is running, each frame schedules a return to the default strategy five
			// frames later.
			WaitForContextController();
        }
	}

	private void MoveUpDown(float value)
	{
		if (this.isToolMoving)
		{
			return;
		}

		if (value > 0)
		{
			this.MoveUp();
		}
		else if (value < 0)
		{
			this.MoveDown();
		}
	}

	private void MoveUp()
	{
		if (this.CurrentLevel >= 0)
		{
			this.isToolMoving = true;

			if (this.CurrentLevel == 0)
			{
				// From the top level, moving up leaves the container entirely and sends the tool
				// back to its start position.
				this.ExitAllLevels();
			}
			else
			{
				this.positionDifferenceOnLevel = this.levelsPositions[this.CurrentLevel] - this.toolRigidBody.transform.position;
				this.CurrentLevel--;
				this.toolRigidBody.transform.DOMove(this.levelsPositions[this.CurrentLevel] - this.positionDifferenceOnLevel, 0.25f)
					.OnComplete(this.SetupToolRigidbody);
				WaitForContextController();
			}
		}
		else
		{
			// The tool is already above all levels, so moving up again hands control back to the
			// default strategy.
			WaitForContextController();
		}
	}

	private void MoveDown()
	{
		if (this.CurrentLevel < this.Context_NumberOfLevels - 1)
		{
			this.isToolMoving = true;

			if (!this.isLowered)
			{
				toolRigidBody.freezeRotation = true;
				this.isLowered = true;
			}

			if (this.CurrentLevel == -1)
			{
				// On the first step the offset is measured from the destination's start position
				// for this tool type, so the tool keeps its placement relative to that point.
				this.positionDifferenceOnLevel = this.DestData.GetStartPosition(this.SrcData.Type).position - this.toolRigidBody.transform.position;

				if (this.blender)
				{
					this.blender.StartBlend();
				}
			}
			else
			{
				this.positionDifferenceOnLevel = this.levelsPositions[this.CurrentLevel] - this.toolRigidBody.transform.position;
			}

			this.CurrentLevel++;

			this.toolRigidBody.transform.DOMove(this.levelsPositions[this.CurrentLevel] - this.positionDifferenceOnLevel, 0.25f)
				.OnComplete(this.SetupToolRigidbody);
		}
		else
		{
			// The tool is already at the bottom level, so more down input hands control back to
			// the default strategy.
			WaitForContextController();
		}
	}

	private void WaitForContextController()
	{
		Game.Coroutines.StartWaitForFrames(5, LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy);
	}

	private void ExitAllLevels()
	{
		this.isLowered = false;
		this.CurrentLevel = -1;

		// isToolMoving stays true until this tween completes and SetupToolRigidbody runs.
		this.toolRigidBody.transform
			.DOMove(this.DestData.GetStartPosition(this.SrcData.Type).transform.position, 0.25f)
			.OnComplete(this.SetupToolRigidbody);

		if (this.blender)
		{
			this.blender.StopBlend();
		}
	}

	private void SetupToolRigidbody()
	{
		this.isToolMoving = false;

		// While lowered, only vertical position and rotation are frozen, and horizontal movement
		// stays free.
		if (this.isLowered)
		{
			this.toolRigidBody.constraints = RigidbodyConstraints.FreezePositionY;
			this.toolRigidBody.freezeRotation = true;
			return;
		}

		// After exiting, all constraints are released and the body is left kinematic.
		this.toolRigidBody.constraints = RigidbodyConstraints.None;
		this.toolRigidBody.isKinematic = true;
	}

    protected override void OnDestroy()
    {
		base.OnDestroy();
		// Destroying the strategy returns the tool to its start position and stops blending, from
		// whatever level it was on.
		ExitAllLevels();
    }

}
