/*
 * Declares play, stop and per-frame callbacks taking a MeshAnimator, and the states of a mesh-load
 * operation.
 */
namespace IxneTro {
	public interface IMeshAnimatorDelegate {
		void OnMeshAnimatorFrame(MeshAnimator animator);
		void OnMeshAnimatorPlay(MeshAnimator animator);
		void OnMeshAnimatorStop(MeshAnimator animator);
	}

    public enum MeshLoadOperationState {
		Unknown = 0,
		Running,
		Cancelled,
		Done
	}
}
